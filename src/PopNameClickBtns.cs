/*
 * A small popup opens from a chat sender's name and offers private chat or a friend request for
 * that player; a click on the go object closes it. Open keeps one static Instance and stores the
 * target's name and id. If a popup is already open, it is returned unchanged and the new name and
 * id are dropped.
 */
using UnityEngine;

public class PopNameClickBtns: MonoBehaviour
{
    public UIImageButton personaltalk;
    public UIImageButton addfriend;
    public GameObject go;
    public UILabel playername;
    string targetName = string.Empty;
    long playerid;
    

    public static PopNameClickBtns Instance = null;
    void Start()
    {
        UIEventListener.Get(personaltalk.gameObject).onClick = OnPersonalTalk;
        UIEventListener.Get(addfriend.gameObject).onClick = OnAddFriend;
        UIEventListener.Get(go.gameObject).onClick = OnScreenClick;
        // Runs after Open has set targetName and playerid, since Start comes on a later frame.
        playername.text = string.Format( DataSet.text("ui_player_1"), targetName);
    }

    void Update()
    {
    }

    void OnPersonalTalk(GameObject go)
    {
        // Close runs first; the target's name is still readable because the object is only destroyed
        // at frame end.
        Close();
        // The communication panel's statics are set before the main table is asked to open the
        // private chat view.
        PopCommunicationPanel.state = 0;
        PopCommunicationPanel.playername = targetName;
        MainTable.Instance.personalopenstate();
        
    }

    void OnAddFriend(GameObject go)
    {
        // The popup closes before the request goes out. The request carries only the target's
        // player id and is sent to the local player's friend object.
        Close();
        Engine.ShowWaitingUI();
        GameFriendMgr.Msg_c2s_Request msg = new GameFriendMgr.Msg_c2s_Request();
        msg.player_id = playerid;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.Friend.GetID(), (int)GameFriendMgr.MessageID.c2s_Request, msg);
    }

    void OnScreenClick(GameObject go)
    {
        Close();
    }

    void OnDestroy()
    {
        // OnDestroy also clears Instance, covering a destruction that does not go through Close.
        Instance = null;
    }

    public static PopNameClickBtns Open(string name, long playerid)
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, 
            Resources.Load("PopNameClickBtns") as GameObject).GetComponent<PopNameClickBtns>();
        Instance.targetName = name;
        Instance.playerid = playerid;
        return Instance;
    }
    /// <summary>
    /// Destroy takes effect at frame end, while Instance is nulled at once, so a later Open in the
    /// same frame creates a fresh popup.
    /// </summary>
    public static void Close()
    {
        if (null == Instance)
        {
            return;
        }
        GameObject.Destroy(Instance.gameObject);
        Instance = null;
    }
}
