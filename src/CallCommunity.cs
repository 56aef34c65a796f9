/*
 * Each chat line in the community list wires its link button and its sender name in Start.
 * Clicking the name opens the name popup, except for system names and the local player. Clicking
 * the link sends the stored message's link type and three arguments back to the world object.
 */
using UnityEngine;

public class CallCommunity : MonoBehaviour
{
    public UILabel name;
    public BitmapFont vip;
    public UILabel content1;
    public UILabel content2;
    public UIButton videobtn;
    public UILabel linkname;
    public UILabel underline;
    public UILabel time;
    public UISprite bg;

    public long playerid;

    public GameObject vipobj;

    /// <summary>
    /// na is the sender's display name, checked against the system names and the local player's
    /// name. playerid goes with it to the popup.
    /// </summary>
    public string na = string.Empty;

    public GameWorld.Msg_s2c_Chat msg;


    void Start()
    {
        UIEventListener.Get(videobtn.gameObject).onClick = OnShowvideo;
        UIEventListener.Get(name.gameObject).onClick = OnNameClick;
        // Lines over 30 characters stretch the background vertically by one sixtieth per
        // character. A 90-character line gives a y scale of 1 + 90/60 = 2.5.
        if (content1.text.Length > 30)
        {
            bg.transform.localScale = new Vector3(1, 1 + content1.text.Length / 60f, 0);
        }
    }

    void Update()
    {

    }

    void OnNameClick(GameObject go)
    {
        if (na == "System" || na == "系统" || na == GamePlayer.LocalPlayer.name)
            return;
        PopNameClickBtns.Open(na, playerid);
    }

    public void OnShowvideo(GameObject go)
    {
        // msg must be assigned before the button is pressed, since its link fields are copied as
        // they are.
        GameWorld.Msg_c2s_ClickLink clickMsg = new GameWorld.Msg_c2s_ClickLink();
        clickMsg.link_type = msg.link_type;
        clickMsg.arg1 = msg.arg1;
        clickMsg.arg2 = msg.arg2;
        clickMsg.arg3 = msg.arg3;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MessageID.c2s_ClickLink, clickMsg);
    }
}
