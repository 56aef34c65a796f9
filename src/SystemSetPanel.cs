/*
 * Local settings for sound, music and language are toggled, saved and applied on the device.
 * Account changes for portrait, name, feedback and gift code go through Send, which shows the
 * waiting screen and addresses the world object. Each reply passes through Done, which hides the
 * waiting screen, shows the success text or the error, and redraws the labels. A language change
 * is saved locally, then sent to the server, and its reply only redraws.
 */
using UnityEngine;

/// <summary>
/// Settings and account: sound and music, the language, the portrait, the name, feedback, a gift
/// code, the security question, and logging out.
/// </summary>
public class SystemSetPanel : MonoBehaviour
{
    public UIImageButton backbtn;
    public UIImageButton soundbtn;
    public UIImageButton musicbtn;
    public UILabel soundlabel;
    public UILabel musiclabel;
    /// <summary>
    /// One a language, in the order of UserSetting.Langulage.
    /// </summary>
    public UIImageButton[] languagebtns;
    /// <summary>
    /// The eight portraits of role creation.
    /// </summary>
    public UIImageButton[] iconbtns;
    public UITexture playerpic;
    public UILabel playername;
    public UIInput nameinput;
    public UIImageButton namebtn;
    public UIInput questiontitle;
    public UIInput questioninput;
    public UIImageButton questionbtn;
    public UIInput codeinput;
    public UIImageButton codebtn;
    public UIImageButton bindbtn;
    public UIImageButton logoutbtn;
    public static SystemSetPanel Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(soundbtn.gameObject).onClick = OnSound;
        UIEventListener.Get(musicbtn.gameObject).onClick = OnMusic;
        for (int i = 0; i < languagebtns.Length; i++)
        {
            UIEventListener.Get(languagebtns[i].gameObject).onClick = OnLanguage;
        }
        for (int i = 0; i < iconbtns.Length; i++)
        {
            UIEventListener.Get(iconbtns[i].gameObject).onClick = OnIcon;
        }
        UIEventListener.Get(namebtn.gameObject).onClick = OnName;
        UIEventListener.Get(questionbtn.gameObject).onClick = OnQuestion;
        UIEventListener.Get(codebtn.gameObject).onClick = OnCode;
        UIEventListener.Get(bindbtn.gameObject).onClick = OnBind;
        UIEventListener.Get(logoutbtn.gameObject).onClick = OnLogout;
        Refresh();
    }

    void Refresh()
    {
        // The labels show the state after each toggle, and the portrait and name shown come from
        // the local player.
        soundlabel.text = DataSet.text(Engine.Setting.sound ? "ui_on" : "ui_off");
        musiclabel.text = DataSet.text(Engine.Setting.music ? "ui_on" : "ui_off");
        playerpic.mainTexture = ResourceManager.LoadIcon(GamePlayer.LocalPlayer.icon);
        playername.text = GamePlayer.LocalPlayer.name;
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    void OnSound(GameObject go)
    {
        Engine.Setting.sound = !Engine.Setting.sound;
        Engine.Setting.ApplySetting(false);
        // Each toggle is applied and saved at once, with no request to the server.
        Engine.SaveUserSetting();
        Refresh();
    }

    void OnMusic(GameObject go)
    {
        Engine.Setting.music = !Engine.Setting.music;
        Engine.Setting.ApplySetting(false);
        Engine.SaveUserSetting();
        Refresh();
    }

    void OnLanguage(GameObject go)
    {
        // The clicked button's position in languagebtns becomes the language value. It is saved
        // before the server is told, so it stays even if the request fails.
        Engine.Setting.langulage = (UserSetting.Langulage)System.Array.IndexOf(languagebtns, go.GetComponent<UIImageButton>());
        Engine.SaveUserSetting();
        SystemSetRequest.SendSettingLanguage();
    }

    void OnSettingLanguageAck(Msg msg)
    {
        Refresh();
    }

    void OnIcon(GameObject go)
    {
        GameWorld.Msg_c2s_ChangeIcon msg = new GameWorld.Msg_c2s_ChangeIcon();
        // The icon name is a fixed prefix followed by the button's position counting from 1; for
        // example, the third button gives the prefix followed by "3".
        msg.icon = "03创建界面_头像" + (System.Array.IndexOf(iconbtns, go.GetComponent<UIImageButton>()) + 1);
        Send(GameWorld.MsgType.eMT_c2s_ChangeIcon, msg);
    }

    void OnName(GameObject go)
    {
        // Names that are empty after trimming are rejected locally, and the trimmed name is what
        // gets sent.
        if (nameinput.value.Trim() == string.Empty)
        {
            UIDialog.Open(DataSet.text("ui_no_empty_n"));
            return;
        }
        GameWorld.Msg_c2s_ChangeName msg = new GameWorld.Msg_c2s_ChangeName();
        msg.name = nameinput.value.Trim();
        Send(GameWorld.MsgType.eMT_c2s_ChangeName, msg);
    }

    void OnQuestion(GameObject go)
    {
        GameWorld.Msg_c2s_SendQuestion msg = new GameWorld.Msg_c2s_SendQuestion();
        msg.title = questiontitle.value;
        msg.msg = questioninput.value;
        Send(GameWorld.MsgType.eMT_c2s_SendQuestion, msg);
    }

    void OnCode(GameObject go)
    {
        GameWorld.Msg_c2s_GetPlatformReward msg = new GameWorld.Msg_c2s_GetPlatformReward();
        msg.code = codeinput.value.Trim();
        // Only the gift code is trimmed; the feedback title and text are sent as typed.
        Send(GameWorld.MsgType.eMT_c2s_GetPlatformReward, msg);
    }

    void OnBind(GameObject go)
    {
        UIBindAccount.Open();
    }

    void OnLogout(GameObject go)
    {
        SDK.Logout();
    }

    static void Send(GameWorld.MsgType type, object msg)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)type, msg);
    }

    /// <summary>
    /// Hides the waiting screen and shows the error, or the success text; the player's new state
    /// came with the server's sync before the answer.
    /// </summary>
    void Done(string error, string success)
    {
        Engine.HideWaitingUI();
        UIDialog.Open(string.IsNullOrEmpty(error) ? DataSet.text(success) : DataSet.GetErrorString(error));
        // Redrawing after every reply makes a new name or portrait appear.
        Refresh();
    }

    void OnChangeIconAck(Msg msg)
    {
        Done(msg.BodyToObject<GameWorld.Msg_s2c_ChangeIconAck>().error, "ui_change_icon_success");
    }

    void OnChangeNameAck(Msg msg)
    {
        Done(msg.BodyToObject<GameWorld.Msg_s2c_ChangeNameAck>().error, "ui_change_name_success");
    }

    void OnSendQuestionAck(Msg msg)
    {
        Done(msg.BodyToObject<GameWorld.Msg_s2c_SendQuestionAck>().error, "ui_send_question_success");
    }

    void OnGetPlatformRewardAck(Msg msg)
    {
        Done(msg.BodyToObject<GameWorld.Msg_s2c_GetPlatformRewardAck>().error, "ui_get_reward_success");
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static SystemSetPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("SystemSetPanel") as GameObject).GetComponent<SystemSetPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
