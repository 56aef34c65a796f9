/*
 * Drives the holiday-event screen as a request/reply cycle with the server. Each button sends a
 * message addressed to the GameWorld object and shows the waiting overlay. The matching Ack
 * method, called with the server's reply, hides the overlay and updates the labels or opens a
 * dialog. Start wires the buttons and asks for the ranking at once, and every successful draw asks
 * again so score and rank stay current. Open and Close keep a single screen under the UI root.
 */
using UnityEngine;
using static GameWorld;

/// <summary>
/// The holiday event: the players ranked by event score, single and ten draws of robots (each
/// robot a point; the day's first single draw is free) and the score rewards.
/// </summary>
public class NationalDay : MonoBehaviour {
    public UIImageButton backbtn;
    public UIImageButton onebtn;
    public UIImageButton tenbtn;
    public UIImageButton rewardbtn;
    public UILabel myscore;
    public UILabel myrank;
    public UILabel freetime;
    public UILabel ranklist;

    /// <summary>
    /// Set only by Open and cleared by Close or OnDestroy; it is null while the screen is closed.
    /// </summary>
    public static NationalDay Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(onebtn.gameObject).onClick = OnOne;
        UIEventListener.Get(tenbtn.gameObject).onClick = OnTen;
        UIEventListener.Get(rewardbtn.gameObject).onClick = OnReward;
        GetRank();
    }

    void GetRank()
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)MsgType.eMT_c2s_GetHolidayRank, null);
    }

    public void OnHolidayRankAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_GetHolidayRankAck ack = msg.BodyToObject<Msg_s2c_GetHolidayRankAck>();
        myscore.text = ack.my_score.ToString();
        myrank.text = ack.my_rank.ToString();
        // A free draw waiting shows no timer; otherwise the time until the next one.
        freetime.text = ack.my_free_time_left > 0 ? System.TimeSpan.FromSeconds((int)ack.my_free_time_left).ToString() : DataSet.text("ui_free");
        ranklist.text = string.Empty;
        // players and scores are parallel arrays read at the same index, and rows are numbered
        // from 1.
        for (int i = 0; i < ack.players.Length; i++)
        {
            ranklist.text += string.Format("{0} {1} {2}\n", i + 1, ack.players[i].name, ack.scores[i]);
        }
    }

    public void OnOne(GameObject go)
    {
        // Draw type 0 is the single draw and type 1 the ten draw.
        Draw(0);
    }

    public void OnTen(GameObject go)
    {
        Draw(1);
    }

    void Draw(int type)
    {
        Engine.ShowWaitingUI();
        Msg_c2s_HolidayChouka msg = new Msg_c2s_HolidayChouka();
        msg.type = type;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)MsgType.eMT_c2s_HolidayChouka, msg);
    }

    /// <summary>
    /// The robots drawn, each a new card of the player's, are listed; the rank is asked again for
    /// the new score.
    /// </summary>
    public void OnHolidayChoukaAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_HolidayChoukaAck ack = msg.BodyToObject<Msg_s2c_HolidayChoukaAck>();
        // An error stops processing before any card is listed, so the rank is not asked for again.
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        foreach (GamePlayer.LotteryData d in ack.data)
        {
            // Each drawn card is looked up by id in ObjectManager so its base id and star can be
            // shown.
            UIPanelGetItem.Instance.AddItem(ObjectManager.Find<GameCard>(d.cardId).baseId, d.cardStar, false);
        }
        // The waiting overlay shows again until the rank reply arrives.
        GetRank();
    }

    public void OnReward(GameObject go)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)MsgType.eMT_c2s_GetHolidayReward, null);
    }

    public void OnGetHolidayRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_GetHolidayRewardAck ack = msg.BodyToObject<Msg_s2c_GetHolidayRewardAck>();
        // Success and failure both end in a dialog.
        UIDialog.Open(string.IsNullOrEmpty(ack.error) ? DataSet.text("ui_get_success") : DataSet.GetErrorString(ack.error));
    }

    public void OnBack(GameObject go)
    {
        Close();
        // This screen is destroyed before the main table opens.
        MainTable.Open();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// A second Open returns the screen already shown instead of adding another.
    /// </summary>
    public static NationalDay Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        // The prefab is loaded from Resources and parented under the UI root.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("NationalDay") as GameObject).GetComponent<NationalDay>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        // Unity defers Destroy, so Instance is cleared here at once; OnDestroy clears it again
        // later.
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
