// Stand-in for TalkingData's TDGAMission: mission analytics, dropped.
public class TDGAMission
{
    public static void OnBegin(string missionId)
    {
    }

    public static void OnCompleted(string missionId)
    {
    }
}
