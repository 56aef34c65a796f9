/*
 * The difficulty chooser serves one activity, named by the 1-based carbontype that callers set
 * before activating it. Each OnEnable rebuilds the four difficulty buttons from the
 * activity_levels rows of that activity. Buttons whose unlock level the player has not reached are
 * locked. OnEnable also asks the server which levels can be swept, and InitSaoDangBtn applies the
 * answer. The panel shows remaining attempts and buys extra ones through a confirm dialog and a
 * server round trip. Choosing or sweeping a level uses an id equal to the first matching row's id
 * plus the button index.
 */
using UnityEngine;
using System.Collections.Generic;

public class PopChoiceDifficultyPanel : MonoBehaviour
{
    public UILabel leavecount;
    public UILabel costpower;
    public UIImageButton backbtn;
    public UIImageButton[] difficultybtn;
    public UILabel [] lvlimit;
    public UILabel labelBuyCost;
    public UILabel btnBuyText;
    public UIImageButton btnBuyCount;
    public UILabel timeslimit;

    /// <summary>
    /// carbontype is 1-based. It indexes activity_buy_count, activity_battle_count and
    /// DataSet.activity at carbontype - 1.
    /// </summary>
    public int carbontype;

    /// <summary>
    /// actid is set to the level id of the clicked difficulty before the group panel opens.
    /// </summary>
    public int actid;

    /// <summary>
    /// nxfbcost is the cost captured when a purchase is confirmed. A nonzero value marks a purchase
    /// awaiting its analytics log in UpdateBuyCount.
    /// </summary>
    public static int nxfbcost = 0;

    /// <summary>
    /// inbattlelv holds the unlock levels gathered in DifficultyInfo. The lock checks read indices
    /// 0..3, so the activity needs at least four rows.
    /// </summary>
    List<int> inbattlelv = new List<int>();

    /// <summary>
    /// saodangBtn holds the sweep buttons in the same order as difficultybtn and is refilled by
    /// InitSaoDang.
    /// </summary>
    List<UIImageButton> saodangBtn = new List<UIImageButton>();


    private UILabel SaoDangJuan;
    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(btnBuyCount.gameObject).onClick = OnBuyCount;

        // The ticket-count label is found by path under this panel. UpSaoDangJuan depends on it,
        // so it cannot run before Start.
        SaoDangJuan = (UILabel)(transform.Find("Saodangquan/QuickAttack/Label").GetComponent(typeof(UILabel)));
        UpSaoDangJuan();
    }

    void Update()
    {

    }

    public void DifficultyInfo()
    {
        // Clearing the list lets InitSaoDang, which runs right after this from OnEnable, refill it
        // from index 0.
        saodangBtn.Clear();
        
        for (int i = 0; i < 4; i++)
        {
            // Assigning onClick replaces the previous handler, so repeated openings do not stack
            // handlers.
            UIEventListener.Get(difficultybtn[i].gameObject).onClick = OnChoiceDifficulty;
        }



        int c = DataSet.activity_levels.Count;
        int d = 0;
        // Matching rows are taken as difficulty order. The first four fill the lock labels and
        // unlock levels; further matches only increase d.
        for (int a = 0; a < c; a++)
        {
            if (DataSet.activity_levels[a].activityId == carbontype)
            {
                int l = DataSet.activity_levels[a].level;
                if (d < 4)
                {
                    lvlimit[d].text = string.Format(DataSet.text("ui_open_lv_1"), l);
                    inbattlelv.Add(l);
                }
                d += 1;
            }
        }
        UpdateBuyCount();
        // A button locked on an earlier opening opens again once its level is reached.
        for (int a = 0; a < 4; a++)
        {
            difficultybtn[a].isEnabled = true;
            difficultybtn[a].transform.Find("Background").GetComponent<UISprite>().color = Color.white;
        }
        for (int a = 0; a < 4; a++)
        {
            // Each block locks every difficulty above the player's bracket. With unlock levels 10,
            // 20, 30 and 40 and player level 25, the third block disables buttons 2 and 3 and
            // leaves buttons 0 and 1 enabled.
            if (GamePlayer.LocalPlayer.level < inbattlelv[0])
            {
                difficultybtn[0].isEnabled = false;
                difficultybtn[0].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[1].isEnabled = false;
                difficultybtn[1].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[2].isEnabled = false;
                difficultybtn[2].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[3].isEnabled = false;
                difficultybtn[3].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
            }
            if (GamePlayer.LocalPlayer.level >= inbattlelv[0] && GamePlayer.LocalPlayer.level < inbattlelv[1])
            {
                difficultybtn[1].isEnabled = false;
                difficultybtn[1].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[2].isEnabled = false;
                difficultybtn[2].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[3].isEnabled = false;
                difficultybtn[3].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
            }
            if (GamePlayer.LocalPlayer.level >= inbattlelv[1] && GamePlayer.LocalPlayer.level < inbattlelv[2])
            {
                difficultybtn[2].isEnabled = false;
                difficultybtn[2].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
                difficultybtn[3].isEnabled = false;
                difficultybtn[3].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
            }
            if (GamePlayer.LocalPlayer.level >= inbattlelv[2] && GamePlayer.LocalPlayer.level < inbattlelv[3])
            {
                difficultybtn[3].isEnabled = false;
                difficultybtn[3].transform.Find("Background").GetComponent<UISprite>().color = new Color(0, 1, 1);
            }
            if (GamePlayer.LocalPlayer.level >= inbattlelv[3])
            {
                break;
            }
        }
        for (int a = 0; a < 4; a++)
        {
            // Labels of reached difficulties are cleared, so only locked ones show their unlock
            // level.
            if (GamePlayer.LocalPlayer.level >= inbattlelv[a])
            {
                lvlimit[a].text = string.Empty;            
            }
        }
        
       
    }
    

    void OnBuyCount(GameObject go)
    {
        int buy_num = GamePlayer.LocalPlayer.activity_buy_count[carbontype - 1];
        // The dialog shows purchases left today. A VIP allowance of 5 with 2 already bought gives
        // 3.
        int buy_count = DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_activity_count_everyday - buy_num;
        string message = string.Format(DataSet.text("ui_buy_carbon_ticket_1"), buy_count);
        UIDialog.Open(message, new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, ConfirmBuy);
    }

    void ConfirmBuy(string name)
    {
        if (name == DataSet.text("ui_ok"))
        {
            // The cost is captured before sending so that UpdateBuyCount can log it once the
            // server's ack arrives.
            nxfbcost = DataSet.world.activity_buy_cost;
            GamePlayer.Msg_c2s_BuyActivityTicket msg = new GamePlayer.Msg_c2s_BuyActivityTicket();
            msg.activity_id = carbontype;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MessageID.c2s_BuyActivityTicket, msg);
            Engine.ShowWaitingUI();
        }
    }

    void UpdateBuyCount()
    {
        // Once today's purchases reach the VIP allowance, only the button text changes to the
        // limit text; the button stays enabled.
        if (GamePlayer.LocalPlayer.activity_buy_count[carbontype-1] >= DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_activity_count_everyday)
        {
            btnBuyText.text = DataSet.text("ui_up_buy_count");
        }
        else
        {
            btnBuyText.text = DataSet.text("ui_buy_one");
        }
        Uptimeslimit();
        labelBuyCost.text = DataSet.world.activity_buy_cost.ToString();

        // UICarbon.Instance must exist, because this runs on every enable.
        UICarbon.Instance.UpdateMoney();

        //TalkingData 逆袭副本购买
        // Logged only for a purchase the server confirmed, not for an opening of the panel.
        if (nxfbcost != 0)
        {
            TDGAItem.OnPurchase(string.Format("购买逆袭副本"), 1, nxfbcost);
        }
        nxfbcost = 0;
    }

    public void Uptimeslimit()
    {
        // Remaining attempts are the maximum plus purchases minus battles fought: a maximum of 3
        // with 1 bought and 2 fought gives 2. The text also shows purchases left and the daily
        // allowance.
        int count = GamePlayer.ACTIVITY_MAX_BATTLE_COUNT + GamePlayer.LocalPlayer.activity_buy_count[carbontype - 1] - GamePlayer.LocalPlayer.activity_battle_count[carbontype - 1];
        timeslimit.text = string.Format(DataSet.text("ui_fb_buy_info_3"), count, DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_activity_count_everyday - GamePlayer.LocalPlayer.activity_buy_count[carbontype - 1], DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_activity_count_everyday);
    }


    public void OnBuyActivityTicketAck(GamePlayer.Msg_s2c_BuyActivityTicketAck ack)
    {
        Engine.HideWaitingUI();

        // An empty error string marks a successful purchase.
        if (string.IsNullOrEmpty(ack.error))
        {
            UpdateBuyCount();
        }
        else
        {
            // A refused purchase is not logged at the next opening either.
            nxfbcost = 0;
            UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
        }
    }

    /// <summary>
    /// Unity calls OnEnable on each activation, including the first one, which comes before Start.
    /// </summary>
    public void OnEnable()
    {
        DifficultyInfo();
        InitSaoDang();
    }


    void InitSaoDang()
    {
        GamePlayer.Msg_c2s_SweepKeJi msg = new GamePlayer.Msg_c2s_SweepKeJi();
		// There is one id slot per difficulty button. Button b gets the first matching row's id
		// plus b, so a first id of 101 yields 101 to 104. The ids of one activity's levels must
		// therefore be consecutive.
		msg.activity_level_id = new int[difficultybtn.Length];
		int c = DataSet.activity_levels.Count;
        for (int b = 0; b < difficultybtn.Length; b++)
        {
            for (int a = 0; a < c; a++)
            {
                if (DataSet.activity_levels[a].activityId == carbontype)
                {
                    msg.activity_level_id[b] = DataSet.activity_levels[a].id + b;
                    // The sweep button is the child "Saodan" of each difficulty button. It is
                    // shown but kept disabled until the server's answer reaches InitSaoDangBtn.
                    // saodangBtn[b] lines up with b only while every b finds a matching row.
                    saodangBtn.Add((UIImageButton)difficultybtn[b].transform.Find("Saodan").GetComponent(typeof(UIImageButton)));
                    UIEventListener.Get(saodangBtn[b].gameObject).onClick = OnSaodan;
					if (!saodangBtn[b].gameObject.activeSelf)
					saodangBtn[b].gameObject.SetActive(true);
					saodangBtn[b].isEnabled = false;
                    break;
                }
            }
        }

        // The sweepable-levels request is sent on every opening.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MessageID.c2s_SweepKeJi, msg);
    }


    public void OnBack(GameObject go)
    {
        // The panel is deactivated rather than destroyed, so CallCarbon can reuse it for any
        // activity.
        this.gameObject.SetActive(false);
        // Clearing here keeps the next DifficultyInfo from reading stale unlock levels at indices 0..3.
        inbattlelv.Clear();
    }

    public void OnChoiceDifficulty(GameObject go)
    {
        for (int i = 0; i < 4; i++)
        {
            // The loop finds which of the four buttons sent the click. PopSetGroupPanel then opens
            // with the activity's type_limit.
            if (go == difficultybtn[i].gameObject)
            {
                int b = DataSet.activity_levels.Count;
                for (int a = 0; a < b; a++)
                {
                    if (DataSet.activity_levels[a].activityId == carbontype)
                    {
                        actid = DataSet.activity_levels[a].id + i;
                        PopSetGroupPanel.Open(DataSet.activity[carbontype - 1].type_limit);
                        break;
                    }
                }
            }
        }
    }

    public void OnSaodan(GameObject go)
    {
        for (int i = 0; i < 4; i++)
        {
            // The clicked sweep button maps to the same row-id-plus-index level id, which is sent
            // to the player object.
            if (go == saodangBtn[i].gameObject)
            {
                int b = DataSet.activity_levels.Count;
                for (int a = 0; a < b; a++)
                {
                    if (DataSet.activity_levels[a].activityId == carbontype)
                    {
                        GamePlayer.Msg_s2c_OnPassActivityKeJi msg = new GamePlayer.Msg_s2c_OnPassActivityKeJi();
                        msg.activity_level_id = DataSet.activity_levels[a].id + i;
                        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MessageID.s2c_OnPassActivityKeJi, msg);
                        break;
                    }
                }
            }
        }
    }
    

    public void InitSaoDangBtn(bool [] sweepable)
    {
        for (int i = 0; i < saodangBtn.Count; i++)
        {
            // sweepable must hold at least as many entries as there are sweep buttons.
            saodangBtn[i].isEnabled = sweepable[i];
        }
    }

    public void UpSaoDangJuan()
    {
        // The label shows "X " followed by the package count of item id 41, for example "X 7".
        SaoDangJuan.text = "X " + GamePlayer.LocalPlayer.Package.ItemNumber(41).ToString();
    }

}
