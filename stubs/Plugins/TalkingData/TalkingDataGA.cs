// Stand-in for TalkingData Game Analytics: analytics calls are dropped.
using System.Collections.Generic;

public class TalkingDataGA
{
    public static void OnStart(string appId, string channelId)
    {
    }

    public static void OnEnd()
    {
    }

    public static void OnEvent(string actionId, Dictionary<string, object> parameters)
    {
    }
}
