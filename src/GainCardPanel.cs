/*
 * Runs the card-draw panel as a single instance created by Open and removed by Close. Start fills
 * the money and count labels and wires the buttons. Each draw button checks currency, then sends a
 * draw request whose type is 0 to 5; diamond draws first go through a confirm dialog that sends
 * the shared msg field. Update advances a local clock for the two free-draw countdowns and pops
 * drawn robots one at a time. OnGetCardAck rereads the server timers and fills the queue of drawn
 * robots.
 */
using UnityEngine;
using System.Collections.Generic;

public class GainCardPanel : MonoBehaviour {
	
	public GameObject    goldfirstgainflag;

	public GameObject    diamondfirstgainflag;

	public UILabel       goldfreetimelimit;
	public UILabel       diamondfreetimelimit;
    public UILabel       supercardtimes;
    public UIImageButton[] gaincard;
    public UIImageButton gainbtnforvip;
    public UIImageButton backbtn;
    public UILabel       gold;
    public UILabel       diamond;
	public UIButton      addgold;
	public UIButton      adddiamond;

	/// <summary>
	/// Seconds since the timers were read in Start or OnGetCardAck. Subtracting it from goldtime
	/// and diamondtime gives the remaining seconds of each free-draw countdown.
	/// </summary>
	float time;
	double goldtime;
	double diamondtime;
	public UILabel     freecount;
	/// <summary>
	/// Holds the open panel; set by Open and cleared by Close and OnDestroy.
	/// </summary>
	public static GainCardPanel       Instance;

	/// <summary>
	/// Shared request that the diamond draws fill before their confirm dialog. OnchoukafirmBy sends
	/// whatever type it holds at that moment, while the gold draws build their own local message
	/// instead.
	/// </summary>
	GamePlayer.Msg_c2s_Chouka msg = new GamePlayer.Msg_c2s_Chouka();

	// Use this for initialization
	void Start () {

		IsFirst();

        
		// Above one million, gold is shown divided by 10000 through the ui_money_w_1 format; for
		// example, 2,500,000 gives 250.
		gold.text = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), (GamePlayer.LocalPlayer.gold / 10000));

		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
      
		freecount.text = string.Format(DataSet.text("ui_free_count_2"), DataSet.world.chouka_max_gold_count - GamePlayer.LocalPlayer.free_gold_chouka_count_today, DataSet.world.chouka_max_gold_count);

        // Below VIP level 8 the super-draw counter is hidden; otherwise it shows
        // GetVip8ChoukaBideCount.
        if (GamePlayer.LocalPlayer.vipLevel < 8)
        {
            supercardtimes.gameObject.SetActive(false);
        }

		else
		{
			supercardtimes.text = string.Format(DataSet.text("ui_count_to_get_super_c_1"), GamePlayer.LocalPlayer.GetVip8ChoukaBideCount());
		}

		goldtime    = GamePlayer.LocalPlayer.free_gold_chouka_timer;
		diamondtime = GamePlayer.LocalPlayer.free_diamond_chouka_timer;
		UIEventListener.Get(addgold.gameObject).onClick = Onaddgold;
		UIEventListener.Get(adddiamond.gameObject).onClick = Onadddiamond;
		UIEventListener.Get(gaincard[0].gameObject).onClick = OnGold1;
		UIEventListener.Get(gaincard[1].gameObject).onClick = OnGold10;
		UIEventListener.Get(gaincard[2].gameObject).onClick = OnDiamond1;
		UIEventListener.Get(gaincard[3].gameObject).onClick = OnDiamond10;
        UIEventListener.Get(gainbtnforvip.gameObject).onClick = OnVipGainCard;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
	}
	
	// Update is called once per frame
	void Update () {
		time += Time.deltaTime;
		// Shows one queued robot at a time, opening a new popup only after the previous one is
		// gone. The entry is removed even when no card object is found, so a missing card cannot
		// stall the queue.
		if (drawn.Count > 0 && PopGetRobotPanel2.Instance == null)
		{
			GameCard card = ObjectManager.Find<GameCard>(drawn[0].cardId);
			if (card != null)
			{
				PopGetRobotPanel2.Open().NewRobotInfo(card.baseId, drawn[0].cardStar);
			}
			drawn.RemoveAt(0);
		}

		// For example, 3725 seconds left gives 1 hour, 2 minutes and 5 seconds.
		int ghour = (int)(goldtime - time) / 3600;
		int gmin  = (int)(goldtime - time) % 3600 / 60;
		int gsec  = (int)(goldtime - time) % 3600 % 60;

		int dhour = (int)(diamondtime - time) / 3600;
		int dmin  = (int)(diamondtime - time) % 3600 / 60;
		int dsec  = (int)(diamondtime - time) % 3600 % 60;

		// A countdown that has run out shows zeros instead of negative values.
		goldfreetimelimit.text = goldtime - time >= 0 ? string.Format(DataSet.text("ui_free_time_3"), ghour, gmin, gsec) : string.Format(DataSet.text("ui_free_time_3"), 0, 0, 0);
        diamondfreetimelimit.text = diamondtime - time >= 0 ? string.Format(DataSet.text("ui_free_time_3"), dhour, dmin, dsec) : string.Format(DataSet.text("ui_free_time_3"), 0, 0, 0);
	}

	public void UpdateMoney()
	{
        string s = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), (GamePlayer.LocalPlayer.gold / 10000));
		// Changed values get a short scale shake, and the comparison must use the old label text
		// before the labels are overwritten below.
		if (gold.text != s) {
			iTween.ShakeScale (gold.gameObject, iTween.Hash
				("amount", new Vector3(2,2,0),
				"islocal", true,
				"time", 0.3f,
				"delay", 0.1f));
		}
		if (diamond.text != GamePlayer.LocalPlayer.diamond.ToString ()) {
			iTween.ShakeScale (diamond.gameObject, iTween.Hash
				("amount", new Vector3(2,2,0),
				 "islocal", true,
				 "time", 0.3f,
				 "delay", 0.1f));
		}

		gold.text = s;
		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
	}

	public void IsFirst()
	{
		// Once the draw count is above 1, the first-draw flag is hidden. The flags are never shown
		// again here.
		if(GamePlayer.LocalPlayer._gold_chouka_count > 1){
			goldfirstgainflag.SetActive(false);
		}

		if(GamePlayer.LocalPlayer._diamond_chouka_count > 1){
			diamondfirstgainflag.SetActive(false);
		}
	}

	public void Onaddgold(GameObject go)
	{
		BuyAttentionPanel.type = 0;
		BuyAttentionPanel.Open();
	}

	public void Onadddiamond(GameObject go)
	{
		// Closes this panel before opening the top-up panel.
		Close();
		TopUpPanel.Open();
	}

	public void OnBack(GameObject go)
	{
		Close();
		MainTable.Open();
	}

	void OnchoukafirmBy (string name) 
	{
		// Only the ok button sends. Cancel leaves msg to be overwritten by the next diamond draw.
		if (name == DataSet.text("ui_ok")  &&  msg != null) {
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);
			
			Engine.ShowWaitingUI();
			return;
		}
	}


	public void OnGold1(GameObject go)
	{
		// The gold check is skipped once the free countdown has run out, so a free draw is allowed
		// without 10000 gold.
		if (GamePlayer.LocalPlayer.gold < 10000 && goldtime - time > 0)
        {
			UIDialog.Open(DataSet.text("ui_jb_less_q"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, GoToBuyGold);
			return;
		}
        else
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            // Builds a level bucket for the analytics event; for example, level 23 gives "20~30".
            string levelstage = string.Format("{0}~{1}", GamePlayer.LocalPlayer.level / 10 * 10, (GamePlayer.LocalPlayer.level / 10 + 1) * 10);
            dic.Add("等级", levelstage);
            TalkingDataGA.OnEvent("金币抽卡", dic);
		}
        
		GamePlayer.Msg_c2s_Chouka  msg =  new GamePlayer.Msg_c2s_Chouka ();
		msg.type   = 0;
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);
		Engine.ShowWaitingUI();
	}

	public void OnGold10(GameObject go)
	{

		// Ten gold draws need 90000 gold, with no free-timer exemption.
		if (GamePlayer.LocalPlayer.gold < 90000) {
			UIDialog.Open(DataSet.text("ui_jb_less_q"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, GoToBuyGold);
			return;
		}
        else
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string levelstage = string.Format("{0}~{1}", GamePlayer.LocalPlayer.level / 10 * 10, (GamePlayer.LocalPlayer.level / 10 + 1) * 10);
            dic.Add("等级", levelstage);
            TalkingDataGA.OnEvent("金币抽卡", dic);
        }

		GamePlayer.Msg_c2s_Chouka  msg =  new GamePlayer.Msg_c2s_Chouka ();

		msg.type   = 1;

		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);

		Engine.ShowWaitingUI();
	}

	public void OnDiamond1(GameObject go)
	{
		// Uses the same free-timer exemption as OnGold1, here with 200 diamonds.
		if (GamePlayer.LocalPlayer.diamond < 200 && diamondtime - time > 0)
        {
			UIDialog.Open(DataSet.text("ui_nls_less_q"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, GoToBuyDiamond);
			return;
		}

        // The analytics purchase is recorded before the player confirms.
        TDGAItem.OnPurchase("钻石抽卡", 1, 200);

		// When the free countdown has run out, the draw is sent at once. Otherwise a confirm
		// dialog opens and OnchoukafirmBy sends msg with type 2.
		if(diamondtime - time < 0){
			msg.type   = 2;
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);
			
			Engine.ShowWaitingUI();
		}else{
			msg.type = 2;
			UIDialog.Open(DataSet.text("ui_研发_钻1"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, OnchoukafirmBy);
		}
	}

	public void OnDiamond10(GameObject go)
	{
		if (GamePlayer.LocalPlayer.diamond < 1800)
        {
			UIDialog.Open(DataSet.text("ui_nls_less_q"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, GoToBuyDiamond);
			return;
		}

        TDGAItem.OnPurchase("钻石抽卡", 1, 1800);
		// Type 3 is sent only after the player confirms the dialog.
		msg.type = 3;

		UIDialog.Open(DataSet.text("ui_研发_钻10"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, OnchoukafirmBy);
	}

	public void OnVipGainCard(GameObject go)
	{
		if (GamePlayer.LocalPlayer.diamond < 400)
        {
			UIDialog.Open(DataSet.text("ui_nls_less_q"), new string[] {DataSet.text("ui_ok"), DataSet.text("ui_cancel")}, GoToBuyDiamond);
			return;
		}

        Debug.Log("vip getcard");

        TDGAItem.OnPurchase("钻石VIP8抽卡", 1, 400);
		// The dialog's two buttons choose between request types 4 and 5 in VipChoujiang.
		UIDialog.Open(DataSet.text("ui_研发_高1"), new string[] {DataSet.text("ui_Masonry_One"), DataSet.text("ui_Masonry_MuchOne")}, VipChoujiang);
	}

	public void VipChoujiang(string name)
	{
		if (name == DataSet.text("ui_Masonry_One")) {
			// Replaces the shared msg with a new one before sending.
			msg = new GamePlayer.Msg_c2s_Chouka ();
			msg.type = 4;

            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);
            Debug.Log("砖石十连抽,协议:GamePlayer.MsgType.eMT_c2s_Chouka:类型:msg.type==4");
			Engine.ShowWaitingUI();
		}

		if (name == DataSet.text("ui_Masonry_MuchOne")) {
			msg = new GamePlayer.Msg_c2s_Chouka ();
			msg.type = 5;
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_Chouka, msg);
			Engine.ShowWaitingUI();
		}
	}

	public void GoToBuyGold(string name)
	{
		if (name == DataSet.text("ui_ok")) {
			BuyAttentionPanel.type = 0;
			BuyAttentionPanel.Open();
		}
		
		if (name == DataSet.text("ui_cancel")) {
			return;
		}
	}
	
	public void GoToBuyDiamond(string name)
	{
		if (name == DataSet.text("ui_ok")) {
			Close ();
			TopUpPanel.Open ();
		}
		
		if (name == DataSet.text("ui_cancel")) {
			return;
		}
	}

	/// <summary>
	/// Robots of the last draw not shown yet; Update shows each in turn as the previous popup closes.
	/// </summary>
	List<GamePlayer.LotteryData> drawn = new List<GamePlayer.LotteryData>();

	/// <summary>
	/// Called after a draw reply; it rereads the timers and resets the elapsed time so the
	/// countdowns start from the new server values, then shows what was drawn.
	/// </summary>
	public void OnGetCardAck(Msg m)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_ChoukaAck ack = m.BodyToObject<GamePlayer.Msg_s2c_ChoukaAck>();
		// Any result other than 1 shows the error and keeps the old timers and queue.
		if (ack.result != 1)
		{
			UIDialog.Open(DataSet.GetErrorString(ack.error));
			return;
		}
		// The new robots are appended, so robots from a draw made while others are still queued
		// wait their turn.
		drawn.AddRange(ack.data);
		goldtime = GamePlayer.LocalPlayer.free_gold_chouka_timer;
		diamondtime = GamePlayer.LocalPlayer.free_diamond_chouka_timer;
		time = 0f;

		freecount.text = string.Format(DataSet.text("ui_free_count_2"), DataSet.world.chouka_max_gold_count - GamePlayer.LocalPlayer.free_gold_chouka_count_today, DataSet.world.chouka_max_gold_count);
		if (GamePlayer.LocalPlayer.vipLevel < 8)
			supercardtimes.gameObject.SetActive (false);
		else
			supercardtimes.text = string.Format(DataSet.text("ui_count_to_get_super_c_1"), GamePlayer.LocalPlayer.GetVip8ChoukaBideCount());
		UpdateMoney();
		IsFirst();
	}



	void OnDestroy()
	{
		// Clearing Instance lets Open create a fresh panel after this object is destroyed by any
		// path.
		Instance = null;
	}

	public static GainCardPanel Open()
	{
		// Returns the existing panel, so repeated Open calls never stack copies.
		if (Instance != null)
			return Instance;

		// Loads the GainCardPanel prefab from Resources and adds it under the UI root.
		GameObject goUI = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("GainCardPanel") as GameObject);

		GainCardPanel ui = goUI.GetComponent<GainCardPanel>();
		Instance = ui;

		return Instance;
	}

	public static void Close()
	{
		if (Instance == null)
			return;

		// Unity's Destroy takes effect at the end of the frame. Instance is cleared now so that
		// Open can create a new panel right away.
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
