/*
 * Top-up screen with one UIOrder row per configured order and a VIP panel that shows progress to
 * the next level; pl chooses which of the two shows first. Clicking an order hands its id to
 * TopUpPrizeUtils. Replies come back through OnPlaceOrderAck, or on iOS through
 * OnCanPlaceOrderAck, which starts the store purchase, and then OnDeliverOrderAck. Both delivery
 * paths end in OnOrderDelivered, which reports the result and refreshes the money and VIP labels.
 */
using UnityEngine;

public class TopUpPanel : MonoBehaviour
{
    public BitmapFont viplevel;
    public BitmapFont vipnext;
    public GameObject vipnet;
    public UISprite vipbar;
    public UILabel vipexp;
    public UILabel vipleavetoup;
    public UIOrder orderPrefab;
    public UITable orderTable;
    public UIImageButton backbtn;
    public UIImageButton vipprizebtn;
    public UIImageButton vipgetbtn;

    public UILabel gold;
    public UILabel diamond;
    public UIButton addgold;
    public UIButton adddiamond;
    public GameObject panel1;
    public GameObject panel2;
    public UILabel title;

    int topupnum;
    int buying_order_id;

    string str = string.Empty;

    /// <summary>
    /// Which panel Start shows: 0 for the order list, 1 for the VIP daily reward; OnBack sets it
    /// back to 0.
    /// </summary>
    static public int pl;

    void Start()
    {
        UIEventListener.Get(addgold.gameObject).onClick = Onaddgold;
        UIEventListener.Get(adddiamond.gameObject).onClick = Onadddiamond;
        UIEventListener.Get (backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(vipprizebtn.gameObject).onClick = OnVipPrize;
        UIEventListener.Get(vipgetbtn.gameObject).onClick = OnGetVipReward;

        TopupInfo();

        // Flags depend on list position. The first order shows none, orders 2 to 6 show doubleFlag
        // until that order id has been bought and zengsong after, orders 7 and 8 show tuijian, and
        // later orders keep the prefab's flags. pay_item_count is indexed by order id minus one,
        // so id 3 reads entry 2.
        for (int i = 0; i < DataSet.order.Count; i++)
        {
            UIOrder item = NGUITools.AddChild(orderTable.gameObject, orderPrefab.gameObject).GetComponent<UIOrder>();
            item.Init(DataSet.order[i]);
            item.name = "Order" + DataSet.order[i].id;
			if(i == 0){
				item.doubleFlag.SetActive (false);
				item.tuijian.SetActive (false);
				item.zengsong.SetActive (false);
			}
			if(i > 0 && i < 6){
				item.doubleFlag.SetActive (GamePlayer.LocalPlayer.pay_item_count[DataSet.order[i].id - 1] == 0);
				item.tuijian.SetActive (false);
				item.zengsong.SetActive ((GamePlayer.LocalPlayer.pay_item_count[DataSet.order[i].id - 1] > 0));
			}
			if(i == 6 || i == 7){
				item.doubleFlag.SetActive (false);
				item.tuijian.SetActive (true);
				item.zengsong.SetActive (false);
			}
            UIEventListener.Get(item.gameObject).onClick = OnPlaceOrder;
        }
        // ShowOrderPanel runs first, then pl may switch panels; with pl at 1 the order panel is
        // hidden again.
        ShowOrderPanel();

        if (pl == 0){
            title.text = DataSet.text("ui_czzx");
            panel2.SetActive(false);
            panel1.SetActive(true);
        }
        if (pl == 1){
            title.text = DataSet.text("ui_vip_reward_day");
            panel2.SetActive(true);
            panel1.SetActive(false);
        }
    }

    void OnPlaceOrder(GameObject go)
    {
        Commom.Debug("进入充值");
        // Placing the order is left to TopUpPrizeUtils, which receives the clicked row's order id.
        PureSingleton<TopUpPrizeUtils>.instance.TopUpprizeHuiDiao(go.GetComponent<UIOrder>().order.id);
    }

    void Update()
    {
    }

    /// <summary>
    /// Uses the same formatting as TopupInfo, but a label whose text changes is shaken before it is
    /// overwritten.
    /// </summary>
    public void UpdateMoney()
    {
        string goldtitle;
        if (GamePlayer.LocalPlayer.gold <= 1000000 )
        {
            goldtitle = GamePlayer.LocalPlayer.gold.ToString();
        }
        else
        {
			goldtitle = string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
        }
        if (gold.text != goldtitle)
        {
			iTween.ShakeScale (gold.gameObject, iTween.Hash ("amount", new Vector3 (2, 2, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (diamond.text != GamePlayer.LocalPlayer.diamond.ToString())
        {
			iTween.ShakeScale(diamond.gameObject, iTween.Hash("amount", new Vector3(2, 2, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        gold.text = goldtitle;
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();

    }


    /// <summary>
    /// Shows the order list, lays out the order table again, then refreshes the VIP and money
    /// labels.
    /// </summary>
    public void ShowOrderPanel()
    {
        panel2.SetActive(false);
        panel1.SetActive(true);
        orderTable.Reposition();
        TopupInfo();
    }
    public void ShowVipRewardPanel()
    {
        panel2.SetActive(true);
        panel1.SetActive(false);
    }

    public void Onaddgold(GameObject go)
    {
        BuyAttentionPanel.type = 0;
        BuyAttentionPanel.Open();
    }

    public void Onadddiamond(GameObject go)
    {
    }

    /// <summary>
    /// Below the top VIP level, the bar is vipExp divided by the current level's diamond value: 300
    /// of 1000 fills 0.3 and shows 700 still to buy. At the top level the bar is full, and the
    /// remaining-amount label and vipnet are hidden.
    /// </summary>
    public void TopupInfo()
    {
        if (GamePlayer.LocalPlayer.vipLevel < DataSet.vip.Count - 1)
        {
            vipbar.fillAmount = (float)GamePlayer.LocalPlayer.vipExp / (float)DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).diamond;
            vipexp.text = string.Format("[ffff00]{0}/{1}", GamePlayer.LocalPlayer.vipExp, DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).diamond);
            int leavevip = DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).diamond - GamePlayer.LocalPlayer.vipExp;
			vipleavetoup.text = string.Format(DataSet.text("ui_buy_more_to_get_1"), leavevip);
        }
        else
        {
            vipbar.fillAmount = 1f;
            vipexp.text = DataSet.text("ui_max_vip");
            vipleavetoup.gameObject.SetActive(false);
            vipnet.SetActive(false);
        }

        viplevel.number = GamePlayer.LocalPlayer.vipLevel;
        // The next level is shown as the current level plus one, even at the top level.
        vipnext.number = GamePlayer.LocalPlayer.vipLevel + 1;
		string goldtitle;

        if (GamePlayer.LocalPlayer.gold <= 1000000 )
        {
            goldtitle = GamePlayer.LocalPlayer.gold.ToString();
        }
        else
        {
			goldtitle = string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
        }
        gold.text = goldtitle;
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
    }

    public void OnBack(GameObject go)
    {
		Engine.ShowWaitingUI ();
		// Sends CheckNewInfo with no body before returning to the main screen, and shows the waiting
		// overlay while it is pending.
		Client.Instance.SendMessage (GamePlayer.LocalPlayer.GetID (), (int)GamePlayer.MsgType.eMT_c2s_CheckNewInfo, null);
        // Reset so that the next open starts on the order list.
        pl = 0;
        Close();
        MainTable.Open();
    }

    public void OnVipPrize(GameObject go)
    {
        title.text = DataSet.text("ui_vip_reward_day");
        panel1.SetActive(false);
        panel2.SetActive(true);
    }

    /// <summary>
    /// Claims the day's VIP reward, which MainTable's viprewardmark announces.
    /// </summary>
    public void OnGetVipReward(GameObject go)
    {
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetVipReward, null);
        Engine.ShowWaitingUI();
    }

    public void OnGetVipRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_GetVipRewardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_GetVipRewardAck>();
        // An empty error string means success.
        if (string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.text("ui_bss"), null);
            UpdateMoney();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null);
        }
    }

    /// <summary>
    /// A paid order was delivered: the diamonds and VIP level are synced before this reply.
    /// </summary>
    void OnOrderDelivered(string error)
    {
        Engine.HideWaitingUI();
        if (string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.text("ui_bss"), null);
            UpdateMoney();
            TopupInfo();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(error), null);
        }
    }

    public void OnPlaceOrderAck(Msg msg)
    {
        OnOrderDelivered(msg.BodyToObject<GameWorld.Msg_s2c_PlaceOrderAck>().error);
    }

    /// <summary>
    /// iOS: the server lets the order be bought, so StoreKit buys it.
    /// </summary>
    public void OnCanPlaceOrderAck(Msg msg)
    {
        Engine.HideWaitingUI();
        if (msg.BodyToObject<GameWorld.Msg_s2c_iosCanPlaceOrderAck>().result)
        {
            // Uses the order id held by TopUpPrizeUtils, not this panel's buying_order_id field.
            PureSingleton<MyIAP>.instance.BuyProduct(PureSingleton<TopUpPrizeUtils>.instance.buying_order_id);
        }
        else
        {
            UIDialog.Open(DataSet.text("ui_pay_fail"));
        }
    }

    /// <summary>
    /// iOS: the receipt was delivered, so the saved copy is no longer needed.
    /// </summary>
    public void OnDeliverOrderAck(Msg msg)
    {
        GameWorld.Msg_s2c_iosDeliverOrderAck ack = msg.BodyToObject<GameWorld.Msg_s2c_iosDeliverOrderAck>();
        // The saved receipt is cleared only on success; on an error it stays saved.
        if (string.IsNullOrEmpty(ack.error))
        {
            PureSingleton<MyIAP>.instance.ClearIAPReceipt();
        }
        OnOrderDelivered(ack.error);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static TopUpPanel Instance = null;
    public static TopUpPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[(int)UIType.TOPUP]).GetComponent<TopUpPanel>();
		// Runs only when the panel is newly created, not when an open panel is returned.
		PureSingleton<MyIAP>.instance.CheckIAPReceipt ();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }

        // Instance is cleared right away, since Destroy takes effect at the end of the frame.
        Destroy(Instance.gameObject);
        Instance = null;
        
    }

}
