using UnityEngine;

/// <summary>
/// Novice guide overlay. StaticShowGuide asks Engine.Update to open it a few frames later, once the
/// screen that asked has built its widgets. It shows the guide's steps (config_guide.steps, rows of
/// config_guide_detail) one a tap; after the last one it tells the server the guide is done, and
/// closes on the answer.
/// </summary>
public class UIPanelGuide : MonoBehaviour
{
    public static int wait_frame_count;
    public static int show_guide_id;
    public int guide_id;
    public int step;

    public UILabel text;
    public UIImageButton btnnext;

    public static UIPanelGuide Instance;

    void Start()
    {
        UIEventListener.Get(btnnext.gameObject).onClick = OnNext;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static void StaticShowGuide(int id)
    {
        show_guide_id = id;
        wait_frame_count = 2;
    }

    public void ShowGuide(int id)
    {
        guide_id = id;
        step = 0;
        ShowStep();
        gameObject.SetActive(true);
    }

    void ShowStep()
    {
        int[] steps = DataSet.guide[guide_id - 1].steps;
        text.text = step < steps.Length ? DataSet.guide_detail[steps[step] - 1].text : string.Empty;
    }

    void OnNext(GameObject go)
    {
        step++;
        if (step < DataSet.guide[guide_id - 1].steps.Length)
        {
            ShowStep();
            return;
        }
        GamePlayer.Msg_sync_Guide msg = new GamePlayer.Msg_sync_Guide();
        msg.guide_id = guide_id;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_NotifyGuideEnd, msg);
        Engine.ShowWaitingUI();
    }

    public void OnNotifyGuideEnd(GamePlayer.Msg_sync_Guide msg)
    {
        Engine.HideWaitingUI();
        if (msg.guide_id == guide_id)
        {
            Close();
        }
    }

    /// <summary>
    /// In a battle scene, which has no UIManager, the guide opens under the battle's UI root.
    /// </summary>
    public static UIPanelGuide Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        GameObject root = UIManager.Instance != null ? UIManager.Instance.Root.gameObject : UIRoot.list[0].gameObject;
        Instance = NGUITools.AddChild(root, Resources.Load("UIPanelGuide") as GameObject).GetComponent<UIPanelGuide>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
