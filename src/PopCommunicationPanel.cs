/*
 * Keeps three static message lists, one per chat channel, that outlive the panel, so messages that
 * arrive while it is closed are kept. The static OnChatAck puts each incoming chat at the front of
 * its channel's list and asks the live panel, if there is one, to redraw. Refresh rebuilds the
 * rows from the list of the selected channel, and OnSend builds the outgoing message for that
 * channel. Awake and OnDestroy keep Instance pointing at the panel that exists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chat panel on the main screen: the small one-line ticker and the full panel with its channels.
/// Lists keep the newest message first.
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
    public GameObject worldchannel;
    public GameObject unionchannel;
    public GameObject personalchannel;
    public UIInput input;
    public UIImageButton sendbtn;
    public UIImageButton closebtn;
    public UILabel freecount;
    public UIGrid grid;
    public GameObject son;
    /// <summary>
    /// Holds a GameWorld.ChannelType value as an int; any value other than Union or Private reads
    /// the world list.
    /// </summary>
    public int channel;
    /// <summary>
    /// Row objects created by the last Refresh, destroyed by the next one.
    /// </summary>
    List<GameObject> rows = new List<GameObject>();

    public static PopCommunicationPanel Instance;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        UIEventListener.Get(smallcommunity).onClick = OnSwitch;
        UIEventListener.Get(worldchannel).onClick = OnWorldChannel;
        UIEventListener.Get(unionchannel).onClick = OnUnionChannel;
        UIEventListener.Get(personalchannel).onClick = OnPersonalChannel;
        UIEventListener.Get(sendbtn.gameObject).onClick = OnSend;
        // Closing only hides the big panel; the small ticker stays.
        UIEventListener.Get(closebtn.gameObject).onClick = go => SmallIt();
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
        Refresh();
    }

    public void OnWorldChannel(GameObject go)
    {
        channel = (int)GameWorld.ChannelType.World;
        Refresh();
    }

    public void OnUnionChannel(GameObject go)
    {
        channel = (int)GameWorld.ChannelType.Union;
        Refresh();
    }

    public void OnPersonalChannel(GameObject go)
    {
        channel = (int)GameWorld.ChannelType.Private;
        Refresh();
    }

    /// <summary>
    /// System and any unknown channel fall back to the world list.
    /// </summary>
    static List<GameWorld.Msg_s2c_Chat> List(int channel)
    {
        switch ((GameWorld.ChannelType)channel)
        {
            case GameWorld.ChannelType.Union: return unioncommunicatelist;
            case GameWorld.ChannelType.Private: return personalcommunicatelist;
            default: return worldcommunicatelist;
        }
    }

    /// <summary>
    /// Rebuilds the rows of the channel, newest first, and the free world-talk count.
    /// </summary>
    public void Refresh()
    {
        foreach (GameObject row in rows)
        {
            // Destroy is deferred to the end of the frame, but rows is cleared now so the old rows
            // are never touched again.
            Destroy(row);
        }
        rows.Clear();
        List<GameWorld.Msg_s2c_Chat> list = List(channel);
        for (int i = 0; i < list.Count; i++)
        {
            // Each row is a copy of the son template placed under the grid.
            GameObject row = NGUITools.AddChild(grid.gameObject, son);
            row.name = "chat" + i;
            CallCommunity c = row.GetComponent<CallCommunity>();
            c.msg = list[i];
            c.na = list[i].name;
            c.playerid = list[i].player_id;
            c.name.text = list[i].name;
            c.content1.text = list[i].content;
            c.time.text = list[i].time;
            // The video button shows only when the message carries a link type other than 0.
            c.videobtn.gameObject.SetActive(list[i].link_type != 0);
            c.linkname.text = list[i].link;
            rows.Add(row);
        }
        // Asks the grid to lay out the new rows on its next update.
        grid.repositionNow = true;
        // With no local player yet, the free-count label keeps its last text.
        if (GamePlayer.LocalPlayer != null)
        {
            freecount.text = GamePlayer.LocalPlayer.free_worldtalk_count.ToString();
        }
    }

    /// <summary>
    /// Sends the input on the channel; a private message is written "name:text".
    /// </summary>
    void OnSend(GameObject go)
    {
        GameWorld.Msg_c2s_Chat msg = new GameWorld.Msg_c2s_Chat();
        msg.channel = channel;
        // Example on the private channel: "p1: hi" sends name p1 and content hi, and leaves "p1:"
        // in the input for the next message.
        msg.content = input.value.Trim();
        string prefix = string.Empty;
        if (channel == (int)GameWorld.ChannelType.Private)
        {
            int colon = msg.content.IndexOf(':');
            // A colon at index 0, or no colon at all, sends no name and keeps the whole text as
            // the content.
            msg.name = colon > 0 ? msg.content.Substring(0, colon) : string.Empty;
            msg.content = colon > 0 ? msg.content.Substring(colon + 1).Trim() : msg.content;
            prefix = colon > 0 ? msg.name + ":" : string.Empty;
        }
        // A text that is only a name and a colon ends up empty here and is refused locally.
        if (msg.content == string.Empty)
        {
            UIDialog.Open(DataSet.text("ui_chat_empty"));
            return;
        }
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_Chat, msg);
        // The recipient prefix is written back only after a send; on refusal the input is left
        // untouched.
        input.value = prefix;
    }

    /// <summary>
    /// A message of any player on a channel of this one, its own included; a system line is the
    /// server's refusal of a message.
    /// </summary>
    static void OnChatAck(Msg msg)
    {
        GameWorld.Msg_s2c_Chat chat = msg.BodyToObject<GameWorld.Msg_s2c_Chat>();
        if (chat.channel == (int)GameWorld.ChannelType.System)
        {
            UIDialog.Open(DataSet.GetErrorString(chat.content));
            return;
        }
        List(chat.channel).Insert(0, chat);
        // Only world messages raise the new-message flag.
        if (chat.channel == (int)GameWorld.ChannelType.World)
        {
            EventHook.havenewmsg = true;
        }
        // With no panel alive the message is only stored; it appears on the next Refresh.
        if (Instance != null)
        {
            Instance.Refresh();
        }
    }
}
