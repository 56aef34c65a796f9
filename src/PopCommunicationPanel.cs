using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chat panel on the main screen: the small one-line ticker and the full panel with its channels.
/// </summary>
public class PopCommunicationPanel : MonoBehaviour
{
    public static List<GameWorld.Msg_s2c_Chat> worldcommunicatelist = new List<GameWorld.Msg_s2c_Chat>();
    public static List<GameWorld.Msg_s2c_Chat> unioncommunicatelist = new List<GameWorld.Msg_s2c_Chat>();
    public static List<GameWorld.Msg_s2c_Chat> personalcommunicatelist = new List<GameWorld.Msg_s2c_Chat>();
    public static string playername;
    public static int state;

    public GameObject bigcommunity;
    public GameObject smallcommunity;
    public UILabel smallshowmsg;
    public GameObject personalchannel;
    public UIInput input;
    public int channel;

    public static PopCommunicationPanel Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void SmallIt()
    {
        bigcommunity.SetActive(false);
    }

    public void OnSwitch(GameObject go)
    {
        bigcommunity.SetActive(true);
    }

    public void OnPersonalChannel(GameObject go)
    {
        channel = (int)GameWorld.ChannelType.Private;
    }
}
