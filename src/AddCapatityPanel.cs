/*
 * Runs a panel of four purchase buttons whose labels show remaining daily buys and prices, read
 * from the VIP table and world data. Each click handler stores its choice in buyflag and opens a
 * confirm dialog. The dialog calls SendPayMsg with the clicked button's text, and SendPayMsg reads
 * buyflag to decide which request to send. Server replies reach the On...Ack methods, which show
 * the outcome and call Updatetimelimit again so the labels follow the player's new counts.
 */
using UnityEngine;

public class AddCapatityPanel : MonoBehaviour {
   
    public UILabel[]      buytimelimit;
    public UILabel[]      buyprice;
 
    public UIButton        addrobotmax;
    public UIButton        addpower;
    public UIButton        addfriendmax;
    public UIButton        addgold;
	
    /// <summary>
    /// Written by each click handler before its dialog opens and read later by SendPayMsg. Values 0
    /// to 3 follow the order OnAddRtM, OnAddPower, OnAddFriM, OnAddGold.
    /// </summary>
    int                    buyflag;

    private void Start()
	{
		Updatetimelimit();

        UIEventListener.Get(addrobotmax.gameObject).onClick   = OnAddRtM;
        UIEventListener.Get(addpower.gameObject).onClick    = OnAddPower;
        UIEventListener.Get(addfriendmax.gameObject).onClick = OnAddFriM;
        UIEventListener.Get(addgold.gameObject).onClick     = OnAddGold;        
	}

	// Update is called once per frame
	void Update ()
	{	
	}

	public void  Updatetimelimit()
	{	
        buytimelimit[0].text = string.Format(DataSet.text("ui_can_buy_count_2"), 4, 5);
		// The remaining count is the VIP daily allowance minus today's count, and the allowance is
		// passed as the second argument. For example, an allowance of 5 with 2 used today passes 3
		// and 5 to the format.
		buytimelimit[1].text = string.Format(DataSet.text("ui_can_buy_count_2"), DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_gold_count_everyday - GamePlayer.LocalPlayer.buy_power_count_today, DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_gold_count_everyday);
		buytimelimit[2].text = string.Format(DataSet.text("ui_can_buy_count_2"), 4, 5);
        buytimelimit[3].text = string.Format(DataSet.text("ui_can_buy_count_2"), DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_power_count_everyday - GamePlayer.LocalPlayer.buy_gold_count_today, DataSet.GetVip(GamePlayer.LocalPlayer.vipLevel).buy_power_count_everyday);

        buyprice[0].text = string.Format("{0}", 0);
		// The current price is the cost-array entry at today's purchase count, so that count must
		// stay below the array length or the indexing throws.
		buyprice[1].text = string.Format("{0}", DataSet.world.player_buy_power_cost[GamePlayer.LocalPlayer.buy_power_count_today]);
        buyprice[2].text = string.Format("{0}", 0);
		buyprice[3].text = string.Format("{0}", DataSet.world.player_buy_gold_cost);
	}
    

    public void OnAddRtM(GameObject go)
	{
		buyflag = 0;
        UIDialog.Open(DataSet.text("ui_cost_30"), new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, SendPayMsg);
	}

	public void OnAddPower(GameObject go)
	{
		buyflag = 1;
		// The dialog text is filled with a cost and an amount taken from the world data.
		string text = string.Format(DataSet.text("ui_cost_get_tl_2"), DataSet.world.player_buy_gold_cost, DataSet.world.player_buy_power_number);
		UIDialog.Open(text, new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, SendPayMsg);
	}

    public void OnAddFriM(GameObject go)
	{
		buyflag = 2;
        UIDialog.Open(DataSet.text("ui_cost_30"), new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, SendPayMsg);
	}

	public void OnAddGold(GameObject go)
	{
		buyflag = 3;
		string text = string.Format(DataSet.text("ui_cost_get_jb_2"), DataSet.world.player_buy_power_cost[GamePlayer.LocalPlayer.buy_power_count_today], DataSet.world.player_buy_gold_number);
		UIDialog.Open(text, new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, SendPayMsg);
	}

    public void SendPayMsg(string name)
    {
        // The dialog hands back the label of the clicked button, so it is matched against the same
        // localized texts used to build the buttons.
        if (name == DataSet.text("ui_ok"))
        {
            if (buyflag == 0)
            {

            }
            if (buyflag == 1)
            {
                // Sends with a null body. UpdateMoney refreshes the money display right away,
                // before any reply arrives.
                Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_BuyPower, null);
                UISpaceStation.Instance.UpdateMoney();
            }
            if (buyflag == 2)
            {

            }
            if (buyflag == 3)
            {

                Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_BuyGold, null);
                UISpaceStation.Instance.UpdateMoney();
            }
        }
        if (name == DataSet.text("ui_cancel"))
        {
            return;
        }
    }

	public void OnBuyRobotCapatityAck(Msg msg)
	{

	}

	public void OnBuyPowerAck(Msg msg)
    {
        GamePlayer.Msg_s2c_BuyPowerAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_BuyPowerAck>();
        // A null or empty error string means the purchase succeeded. Only then are the money
        // display and the count labels refreshed.
        if (string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.text("ui_bss"), null);
            UISpaceStation.Instance.UpdateMoney();
			Updatetimelimit();
        }
        else
        {
            // On failure the server's error goes through GetErrorString into a dialog, and the
            // labels are left as they were.
            UIDialog.Open(DataSet.GetErrorString(ack.error), null);
        }
	}

	public void OnBuyFriendsMaxAck(Msg msg)
	{

	}

	public void OnBuyGoldAck(Msg msg)
	{
        GamePlayer.Msg_s2c_BuyGoldAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_BuyGoldAck>();
        if (string.IsNullOrEmpty(ack.error))
		{
            UIDialog.Open(DataSet.text("ui_bss"), null);
			UISpaceStation.Instance.UpdateMoney();
			Updatetimelimit();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null);
        }
	}
}
