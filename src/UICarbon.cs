/*
 * Activity stage panel: Start shows the player's gold and diamonds, wires the buttons, builds one
 * CallCarbon card per activity chosen by need_toshow, then asks the server which activity levels
 * are open. OnGetActStateAck tints the image of each open level's card white, matching cards to
 * ids by position in cbobj and actids. SaoDang shows the result of a quick-clear request. Open
 * sets need_toshow before Start runs, so CarbonInfo sees the requested type; Open on a live panel
 * returns it without changing the type.
 */
using UnityEngine;
using System.Collections.Generic;

public class UICarbon : MonoBehaviour {
	
	public GameObject    		father;
	public GameObject    		son;
	public UILabel title;
	public UILabel gold;
	public UILabel diamond;
	public UIButton    	 	addgold;
	public UIButton			adddiamond;
	public UIImageButton 	btnback;
	public PopChoiceDifficultyPanel popdifpanel;
	
	/// <summary>
	/// cbobj and actids are appended together in CarbonInfo, so index i in one matches index i in
	/// the other.
	/// </summary>
	private List<CallCarbon> cbobj = new List<CallCarbon>();
	private List<int> actids = new List<int>();

	/// <summary>
	/// 0 lists every activity; 1 or 2 lists only activities whose in_it equals it and sets the
	/// matching title; any other value builds no cards.
	/// </summary>
	public static int	need_toshow = 0;
	public static UICarbon	Instance;
	
	// Use this for initialization
	void Start () {
			
		// Amounts up to 1,000,000 are shown in full; above that the value divided by 10000 fills
		// the ui_money_w_1 format, e.g. 2,500,000 gives 250.
		gold.text = (GamePlayer.LocalPlayer.gold <= 1000000) ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
	
		UIEventListener.Get(addgold.gameObject).onClick = OnAddGold;
		UIEventListener.Get(adddiamond.gameObject).onClick = OnAddDiamond;
		UIEventListener.Get(btnback.gameObject).onClick = OnBack;
		
		CarbonInfo();
		
		Engine.ShowWaitingUI();
		// The waiting overlay stays up until OnGetActStateAck hides it.
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)eMsgOperate.C2S_CheckActivityLevel, null);
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	

	public void UpdateMoney()
	{
		
		string strGold = (GamePlayer.LocalPlayer.gold <= 1000000) ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
		// Compared before assigning so each label shakes only when its text actually changes.
		if (gold.text != strGold)
		{
			iTween.ShakeScale(gold.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
		}
		if (diamond.text != GamePlayer.LocalPlayer.diamond.ToString())
		{
			iTween.ShakeScale(diamond.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
		}
		gold.text = strGold;
		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
	}
	
	
	public void CarbonInfo()
	{
		int count = DataSet.activity.Count;
		if(need_toshow == 0)
		{
			actids.Clear();
			for(int i = 0; i < count; ++i)
			{
				CallCarbon obj = NGUITools.AddChild(father,son).GetComponent<CallCarbon>();
				// Cards are laid out left to right 240 units apart starting at x = -300: index 0
				// at -300, 1 at -60, 2 at 180.
				obj.transform.localPosition = new Vector3(-300 + i * 240,0,0);
				obj.name.text =  string.Format("{0}",DataSet.activity[i].name);
				obj.time.text =  string.Format("{0}",DataSet.activity[i].time_desc);
				obj.description.text =  DataSet.activity[i].reward_desc;
				obj.image.mainTexture = ResourceManager.LoadTexture(DataSet.activity[i].picture);
				obj.image.MakePixelPerfect();
				obj.actid = DataSet.activity[i].id;
				cbobj.Add(obj);
				actids.Add(DataSet.activity[i].id);
			}
		}
		else if(need_toshow == 1)
		{
			actids.Clear();
			title.text = DataSet.text("ui_title1");
			int index = 0;
			for(int i = 0; i < count; ++i)
			{
				if(DataSet.activity[i].in_it == need_toshow)
				{
					CallCarbon obj = NGUITools.AddChild(father,son).GetComponent<CallCarbon>();
					// index counts only the cards placed, so filtered-out activities leave no gaps
					// in the row.
					obj.transform.localPosition = new Vector3(-300 + index * 240,0,0);
					obj.name.text =  string.Format("{0}",DataSet.activity[i].name);
					obj.time.text =  string.Format("{0}",DataSet.activity[i].time_desc);
					obj.description.text =  DataSet.activity[i].reward_desc;
					obj.image.mainTexture = ResourceManager.LoadTexture(DataSet.activity[i].picture);
					obj.image.MakePixelPerfect();
					obj.actid = DataSet.activity[i].id;
					cbobj.Add(obj);
					actids.Add(DataSet.activity[i].id);
					index++;
				}
			}
		}
		else if(need_toshow == 2)
		{
			actids.Clear();
			title.text = DataSet.text("ui_title2");
			int index = 0;
			for(int i = 0; i < count; ++i)
			{
				if(DataSet.activity[i].in_it == need_toshow)
				{
					CallCarbon obj = NGUITools.AddChild(father,son).GetComponent<CallCarbon>();
					obj.transform.localPosition = new Vector3(-300 + index * 240,0,0);
					obj.name.text =  string.Format("{0}",DataSet.activity[i].name);
					obj.time.text =  string.Format("{0}",DataSet.activity[i].time_desc);
					obj.description.text =  DataSet.activity[i].reward_desc;
					obj.image.mainTexture = ResourceManager.LoadTexture(DataSet.activity[i].picture);
					obj.image.MakePixelPerfect();
					obj.actid = DataSet.activity[i].id;
					cbobj.Add(obj);
					actids.Add(DataSet.activity[i].id);
					index++;
				}
			}
		}
	}
	
	public void OnAddGold(GameObject go)
	{
		BuyAttentionPanel.type = 0;
		BuyAttentionPanel.Open();
	}
	
	public void OnAddDiamond(GameObject go)
	{
		// Diamonds close this panel before opening the top-up panel, while gold opens
		// BuyAttentionPanel on top with type 0.
		Close();
		TopUpPanel.Open();
	}
	
	public void OnBack(GameObject go)
	{
		Close();
		MainTable.Open();
	}
	
	public void OnGetActStateAck(Msg msg)
	{
		Debug.Log ("活动副本状态消息返回");
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_CheckActivityLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_CheckActivityLevelAck>();
		if(string.IsNullOrEmpty(ack.error))
		{
			for(int i = 0; i < actids.Count ; i++)
			{
				for(int j = 0; j < ack.openActivityLevelIds.Length; j++)
				{
					// Only cards whose id is in the open list are recoloured; the rest are left as
					// they are.
					if(actids[i] == ack.openActivityLevelIds[j])
					{
						cbobj[i].image.color = new Color(1f,1f,1f);
					}
				}
			}
		}
		else
		{
			UIDialog.Open(DataSet.GetErrorString(ack.error));
			return;
		}
	}
	public void SaoDang(Msg msg)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_PassActivityLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_PassActivityLevelAck>();
		
		// A non-null item list is treated as success; otherwise the error key is looked up with
		// DataSet.text.
		if(ack.items != null)
		{
			PopQuickBattleGainPanel.Open().QuickBattleResultInfo(ack.items,null,ack.exp,0);
		}
		else
		{
			UIDialog.Open(DataSet.text(ack.error));
		}
	}
	void OnDestroy()
	{
		Instance = null;
	}
	
	public static UICarbon Open(int type)
	{
		if(Instance != null)
		{
			return Instance;
		}
		
		Instance  = NGUITools.AddChild(UIManager.Instance.Root.gameObject,Resources.Load("UICarbonPanel") as GameObject).GetComponent<UICarbon>();
		need_toshow = type;
		return Instance;
	}
	
	public static void Close()
	{
		// Audio on the UIManager object is re-enabled even when no panel is open.
		GameObject.Find("UIManager").audio.enabled = true;
		if(Instance == null)
		{
			return;
		}
		Destroy(Instance.gameObject);
		Instance = null;
	}
}
