using UnityEngine;

/// <summary>
/// Popup for buying power or gold with diamonds, as many times a day as the VIP level allows; the
/// server sets the price and amount, as AddCapatityPanel shows them.
/// </summary>
public class BuyAttentionPanel : MonoBehaviour {
    /// <summary>
    /// What the popup buys: 0 gold, 1 power. Set before Open.
    /// </summary>
    public static int type;

    public UILabel describe;
    public UILabel buycount;
    public UIImageButton btnbuy;
    public UIImageButton btnback;

    public static BuyAttentionPanel Instance;

    void Start()
    {
        UIEventListener.Get(btnbuy.gameObject).onClick = OnBuy;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        Updatetimelimit();
    }

    /// <summary>
    /// The price and amount of the next purchase and the purchases left today; the power price
    /// rises with each purchase and stays at the table's last one.
    /// </summary>
    public void Updatetimelimit()
    {
        GamePlayer player = GamePlayer.LocalPlayer;
        config_vip vip = DataSet.GetVip(player.vipLevel);
        if (type == 1)
        {
            int[] costs = DataSet.world.player_buy_power_cost;
            describe.text = string.Format(DataSet.text("ui_cost_get_tl_2"), costs[Mathf.Min(player.buy_power_count_today, costs.Length - 1)], DataSet.world.player_buy_power_number);
            buycount.text = string.Format(DataSet.text("ui_can_buy_count_2"), vip.buy_power_count_everyday - player.buy_power_count_today, vip.buy_power_count_everyday);
        }
        else
        {
            describe.text = string.Format(DataSet.text("ui_cost_get_jb_2"), DataSet.world.player_buy_gold_cost, DataSet.world.player_buy_gold_number);
            buycount.text = string.Format(DataSet.text("ui_can_buy_count_2"), vip.buy_gold_count_everyday - player.buy_gold_count_today, vip.buy_gold_count_everyday);
        }
    }

    public void OnBuy(GameObject go)
    {
        // The body is null; the server chooses the price and amount.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)(type == 1 ? GamePlayer.MsgType.eMT_c2s_BuyPower : GamePlayer.MsgType.eMT_c2s_BuyGold), null);
        Engine.ShowWaitingUI();
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    public void OnBuyPowerAck(Msg msg)
    {
        OnBuyAck(msg.BodyToObject<GamePlayer.Msg_s2c_BuyPowerAck>().error);
    }

    public void OnBuyGoldAck(Msg msg)
    {
        OnBuyAck(msg.BodyToObject<GamePlayer.Msg_s2c_BuyGoldAck>().error);
    }

    void OnBuyAck(string error)
    {
        Engine.HideWaitingUI();
        if (string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.text("ui_bss"), null);
            Updatetimelimit();
            // The screen that offers this popup (when gold is short, or from its + gold) shows the new gold.
            if (GainCardPanel.Instance != null)
            {
                GainCardPanel.Instance.UpdateMoney();
            }
            if (TaskPanel.Instance != null)
            {
                TaskPanel.Instance.UpdateMoney();
            }
            if (TopUpPanel.Instance != null)
            {
                TopUpPanel.Instance.UpdateMoney();
            }
            if (UICarbon.Instance != null)
            {
                UICarbon.Instance.UpdateMoney();
            }
            if (UIFactory.Instance != null)
            {
                UIFactory.Instance.UpdateMoney();
            }
            if (UILaboratory.Instance != null)
            {
                UILaboratory.Instance.UpdateMoney();
            }
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(error), null);
        }
    }

    public static BuyAttentionPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("BuyAttentionPanel") as GameObject).GetComponent<BuyAttentionPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
