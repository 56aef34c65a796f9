/*
 * Equipment selection dialog for one slot of a card. Open creates the single instance and records
 * the slot. CardPartEquipments then fills the list with Equipment icons for the items that slot
 * allows and shows what is equipped now, and an icon click loads its details through
 * EquipmentInfo. OnEquip sends an equip or unequip request for the card and slot of UIFactory's
 * equip panel. OnEquipAck then shows the attribute changes, refreshes the card views and red-dot
 * marks, and closes the dialog, with id, have and last_equip_id carrying state between these
 * steps.
 */
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;


//弹出框界面
public class PopPanel : MonoBehaviour
{
	public GameObject dragpanel;
	public GameObject equipm;
	public UIImageButton btnback;
	public UIImageButton btnequip;
	public UIButton equipedbtn;
	public UILabel eqname;
	public UILabel eqnum;
	public UILabel dropadr;
	public GameObject popdlg;
	/// <summary>
	/// Mode for OnEquip: 1 after a list item is shown, 0 after the equipped item is shown through
	/// OnEquiped, and -1 before either, when OnEquip sends nothing.
	/// </summary>
	public int have = -1;

	public PopEquipCompoundPanel popcompound;

	public UILabel intr;

	/// <summary>
	/// Item in the slot at the moment OnEquip ran, 0 when empty; OnEquipAck compares it with the
	/// new item.
	/// </summary>
	public int last_equip_id = 0;

	//装备的id
	public int id;

	//装备的第几个槽
	public int equipsolt;

	/// <summary>
	/// Card being equipped, set by CardPartEquipments; EquipmentInfo refuses to show details while
	/// it is null.
	/// </summary>
	GameCard cd;
	

	/// <summary>
	/// Item in the slot as passed to CardPartEquipments, 0 when the slot is empty.
	/// </summary>
	public int eqedID;

	public UIPanel introfpanel;

	/// <summary>
	/// Icons made by the last CardPartEquipments; the next call destroys and clears them.
	/// </summary>
	public List<Equipment>	eqobj = new List<Equipment>();

	public static PopPanel Instance;

	// Use this for initialization
	void Start ()
	{
		UIEventListener.Get(btnback.gameObject).onClick = OnBack;
		UIEventListener.Get(btnequip.gameObject).onClick = OnEquip;
		UIEventListener.Get(equipedbtn.gameObject).onClick = OnEquiped;

		// The equip button stays hidden until an icon click or OnEquiped gives it something to act
		// on.
		btnequip.gameObject.SetActive(false);



	}

	void Update ()
	{

	
	}

	//查看刚刚被替换掉的Equip的信息
	//修改PopPanel面板的内容
	public void OnEquiped(GameObject go)
	{
		// With an item in the slot, id = 0 and have = 0 turn the button into an unequip request,
		// and the detail texts switch to that item. With an empty slot only id and the button
		// label change.
		if (eqedID != 0) {



			id = 0;
			have = 0;
			btnequip.gameObject.SetActive (true);
			btnequip.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_eq_out");
			
			eqname.text = string.Format(DataSet.text("ui_name_eq_have_in_1") , DataSet.GetItem(eqedID).name);
			eqnum.text = string.Empty;
			
			
			
			intr.text = GamePlayer.GetItemDetailInfo(eqedID, cd);
			intr.GetComponent<UIWidget>().ResizeCollider();



			
			
			
			dropadr.text = string.Format(DataSet.text("ui_lv_eq_have_in_1"), DataSet.GetEquip(DataSet.GetItem(eqedID).arg1).level);
			
		} else {
			
			id = 0;
			btnequip.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_no_eq");
			
		}






	}
	
	public void OnBack(GameObject go)
	{
		Close();
	}
	
	public void OnEquip(GameObject go)
	{

		// Read before any request is sent, so that OnEquipAck can compare the old item with the
		// one the server puts in.
		last_equip_id = UIFactory.Instance.equippanel.card.GetEquipID(UIFactory.Instance.equippanel.solt);

		// With have 1, an item that would replace an existing one goes through PopReplacePanel for
		// confirmation. Into an empty slot it is sent at once, and id 0 sends item 0.
		if (have == 1) {
			if (id == 0) {
				Engine.ShowWaitingUI();
				GamePlayer.Msg_c2s_Equip msg = new GamePlayer.Msg_c2s_Equip ();
				msg.card = UIFactory.Instance.equippanel.card.GetID ();
				msg.item = 0;
				msg.slot = UIFactory.Instance.equippanel.solt;
				Client.Instance.SendMessage (GamePlayer.LocalPlayer.GetID (), (int)GamePlayer.MsgType.eMT_c2s_EquipCard, msg);
			} else {

				if (last_equip_id != 0) {

					PopReplacePanel.Open (last_equip_id, id);

				} else {
					Engine.ShowWaitingUI ();
					GamePlayer.Msg_c2s_Equip msg = new GamePlayer.Msg_c2s_Equip ();
					msg.card = UIFactory.Instance.equippanel.card.GetID ();
					msg.item = id;
					msg.slot = UIFactory.Instance.equippanel.solt;
					Client.Instance.SendMessage (GamePlayer.LocalPlayer.GetID (), (int)GamePlayer.MsgType.eMT_c2s_EquipCard, msg);
				}


			}
		} else if (have == 0) {
			// In mode 0 only item 0 is ever sent, which removes what the slot holds.
			if (id == 0) {
				Engine.ShowWaitingUI();
				GamePlayer.Msg_c2s_Equip msg = new GamePlayer.Msg_c2s_Equip();
				msg.card = UIFactory.Instance.equippanel.card.GetID();
				msg.item = 0;
				msg.slot = UIFactory.Instance.equippanel.solt;
				Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_EquipCard, msg);

			}
		} else if(have == -1) {

			return;		
		}

	}



	//品阶排序
	public int sorttype(int a, int b){

		// Orders item ids by descending quality: an item of quality 5 comes before one of quality
		// 2.
		if (DataSet.GetItem (a).quality < DataSet.GetItem (b).quality) {
			return 1;
		} else if (DataSet.GetItem (a).quality > DataSet.GetItem (b).quality) {
			return -1;
		} else if (DataSet.GetItem (a).quality == DataSet.GetItem (b).quality) {
			return 0;
		}

		return 0;

	}

	//level排序
	public int sortlv(int a, int b){
		
		// Orders item ids by ascending required equipment level.
		if (DataSet.GetEquip(DataSet.GetItem (a).arg1).level < DataSet.GetEquip(DataSet.GetItem (b).arg1).level) {
			return -1;
		} else if (DataSet.GetEquip(DataSet.GetItem (a).arg1).level > DataSet.GetEquip(DataSet.GetItem (b).arg1).level) {
			return 1;
		} else if (DataSet.GetEquip(DataSet.GetItem (a).arg1).level == DataSet.GetEquip(DataSet.GetItem (b).arg1).level) {
			// Equal levels keep the quality order, which the unstable sort would lose.
			return sorttype(a, b);
		}
		
		return 0;
	}




	/// <summary>
	/// Parses two pipe-separated id lists: the card's own equipList and the slot's list str. If the
	/// card lists nothing, every slot id is returned. Otherwise only slot ids that also appear in
	/// the card list are returned, in slot order: equipList "3|5|7" with str "5|9|3" gives [5, 3].
	/// Empty pieces, such as those after a trailing pipe, are skipped, and a piece that is not a
	/// number makes int.Parse throw.
	/// </summary>
	public static List<int> CardPartEquipmentsForTips(GameCard card, string str){


		Debug.Log(str);

		List<int> cardEquipIds = new List<int>();
		
		
		
		
		
		string type = card.BaseData().equipList;
		
		string[] splitsTwo = null;
		
		if (!string.IsNullOrEmpty(type)) 
		{
			
			string pattern = "\\|";
			
			splitsTwo = Regex.Split(type, pattern);
			
			for (int i = 0; i < splitsTwo.Length; i++) 
			{
				
				if (!string.IsNullOrEmpty(splitsTwo[i])) 
				{
					
					int num = int.Parse(splitsTwo[i]);
					
					cardEquipIds.Add(num);
					
				}
			}
		}
		
		
		


		 
		List<int> slotEquipIds = new List<int>();
		
		
		
		string[] splits = null;
		
		if (!string.IsNullOrEmpty(str)) 
		{
			
			string pattern = "\\|";
			
			splits = Regex.Split(str, pattern);
			
			for (int i = 0; i < splits.Length; i++) 
			{
				
				if (!string.IsNullOrEmpty(splits[i])) 
				{
					
					int num = int.Parse(splits[i]);
					
					slotEquipIds.Add(num);
					
				}
			}
		}
		
		
		
		
		
		
		
		
		
		
		
		
		
		List<int> sharedEquipIds = new List<int>();
		
		
		// The intersection runs only when both strings were non-empty. A duplicate id in either
		// list is added once for each matching pair.
		if(splitsTwo != null & splits != null)
		{
			
			int slotEquipCount = slotEquipIds.Count;
			
			int cardEquipCount = cardEquipIds.Count;
			
			Debug.Log(slotEquipCount);
			
			Debug.Log(cardEquipCount);
			
			for (int i = 0; i < slotEquipCount; i++) 
			{

								
				for (int j = 0; j < cardEquipCount; j++) 
				{
										
					if(slotEquipIds[i] == cardEquipIds[j])
					{
						
						int equipId = slotEquipIds[i];
						
						Debug.Log(equipId);
						
						sharedEquipIds.Add(equipId);
					}	
				}	
			}
		}
		





		List<int> equipIds = new List<int>();
		
		
		
		// An empty card list means no restriction, so every slot id stays. A card list with no
		// overlap gives an empty result.
		if(cardEquipIds.Count == 0){
			equipIds = slotEquipIds;
		}else{
			equipIds = sharedEquipIds;
		}
		
		
		return equipIds;
		
		
		
	}


	/// <summary>
	/// Rebuilds the icon list with the same filtering as CardPartEquipmentsForTips, then shows the
	/// item now in the slot. equipedid is that item, or 0 for an empty slot.
	/// </summary>
	public void CardPartEquipments(GameCard card, string str, int equipedid)
	{

		//内部清空
		for (int j = 0; j < eqobj.Count; j++) {
			
			Destroy(eqobj[j].gameObject);
		}
		// Old icons are destroyed first, so icons from an earlier card or slot do not stay in the
		// list.
		eqobj.Clear();

		// cd set here is what EquipmentInfo, OnEquiped and OnEquipAck later read.
		cd = card;

		Debug.Log(str);


		List<int> cardEquipIds = new List<int>();





		string type = card.BaseData().equipList;

		Debug.Log (type);
	
		string[] splitsTwo = null;
		
		if (!string.IsNullOrEmpty(type)) 
		{
			
			string pattern = "\\|";
			
			splitsTwo = Regex.Split(type, pattern);
			
			for (int i = 0; i < splitsTwo.Length; i++) 
			{
				
				if (!string.IsNullOrEmpty(splitsTwo[i])) 
				{
					
					int num = int.Parse(splitsTwo[i]);
					
					cardEquipIds.Add(num);
					
				}
			}
		}





		List<int> slotEquipIds = new List<int>();


		
		string[] splits = null;
		
		if (!string.IsNullOrEmpty(str)) 
		{
			
			string pattern = "\\|";
			
			splits = Regex.Split(str, pattern);
			
			for (int i = 0; i < splits.Length; i++) 
			{
				
				if (!string.IsNullOrEmpty(splits[i])) 
				{
					
					int num = int.Parse(splits[i]);
					
					slotEquipIds.Add(num);
					
				}
			}
		}



	


		
		
		
		

		List<int> sharedEquipIds = new List<int>();


		if(splitsTwo != null & splits != null)
		{
			
			int slotEquipCount = slotEquipIds.Count;
			
			int cardEquipCount = cardEquipIds.Count;
			
			Debug.Log(slotEquipCount);
			
			Debug.Log(cardEquipCount);
			
			for (int i = 0; i < slotEquipCount; i++) 
			{

				for (int j = 0; j < cardEquipCount; j++) 
				{
										
					if(slotEquipIds[i] == cardEquipIds[j])
					{

						int equipId = slotEquipIds[i];
						
						Debug.Log(equipId);
						
						sharedEquipIds.Add(equipId);
					}	
				}	
			}
		}





		List<int> equipIds = new List<int>();


		
		if(cardEquipIds.Count == 0){
			equipIds = slotEquipIds;
		}else{
			equipIds = sharedEquipIds;
		}
		

		int equipCount = equipIds.Count;




		// The final order is ascending level, and descending quality within one level. Levels 10,
		// 5 and 5 with qualities 1, 2 and 3 end as the level-5 quality-3 item, then the level-5
		// quality-2 item, then the level-10 item.
		equipIds.Sort(sorttype);

	

		equipIds.Sort (sortlv);






		for (int i = 0; i < equipCount; i++) {

			Equipment eq = NGUITools.AddChild (dragpanel, equipm).GetComponent<Equipment> ();
		
			// Icons are spaced 90 units apart from x = -90: the first at -90, the second at 0, the
			// third at 90.
			eq.transform.localPosition = new Vector3(-90 + 90 * i, 0, 0);

			eq.equipmentimage.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(equipIds[i]).icon);

			eq.index = equipIds[i];
			eq.name = "Equipment" + equipIds[i];



			// beyondlv stays visible only when the item's required level is above the card's
			// level.
			eq.beyondlv.gameObject.SetActive(true);


			//佣兵的等级 大于 代表等级显示隐藏 小于 代表等级显示
			if(card.level() >= DataSet.GetEquip(DataSet.GetItem(equipIds[i]).arg1).level){

				eq.beyondlv.gameObject.SetActive(false);


			}


			eqobj.Add(eq);


		}



		// Reads equipsolt, which Open set.
		if (cd.GetEquipID (equipsolt) != 0) {
			
			btnequip.transform.Find ("Label").GetComponent<UILabel> ().text = DataSet.text ("ui_eq_out");
		} 

			
		//先判断传来的数字是不是0 0代表没有替换装备的
		if (equipedid != 0) {
			
			
			
			eqedID = equipedid;


			eqname.text = string.Format(DataSet.text("ui_name_eq_have_in_1") , DataSet.GetItem(equipedid).name);
			eqnum.text = string.Empty;
			
			equipedbtn.transform.Find("Background").GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(equipedid).icon);
			
			


			intr.text = GamePlayer.GetItemDetailInfo(equipedid, cd);
			intr.GetComponent<UIWidget>().ResizeCollider();


			dropadr.text = string.Format(DataSet.text("ui_lv_eq_have_in_1"), DataSet.GetEquip(DataSet.GetItem(equipedid).arg1).level);


		} else {
			
			btnequip.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_no_eq");
			equipedbtn.transform.Find("Background").GetComponent<UITexture>().mainTexture = null;
			eqname.text = string.Empty;
			eqnum.text = string.Empty;
			
		}
		
	}

	/// <summary>
	/// Needs cd from CardPartEquipments and id from an icon click. If either is missing, or the
	/// item's arg1 is 0, it opens an error dialog and changes nothing. The level line uses a
	/// separate text key when the card's level is below the item's required level.
	/// </summary>
	public void EquipmentInfo()
	{
		Debug.Log("数据显示");
		if (cd == null || id == 0 || DataSet.GetItem(id).arg1 == 0) {
			
			UIDialog.Open("数据异常", null, null);
			return;
		}
		
		intr.text = GamePlayer.GetItemDetailInfo(id, cd);
		intr.GetComponent<UIWidget>().ResizeCollider();



		eqname.text = string.Format(DataSet.text("ui_name_1") , DataSet.GetItem(id).name);
		eqnum.text = string.Format(DataSet.text("ui_have_num_1") , GamePlayer.LocalPlayer.Package.ItemNumber(id));
		
		if(cd.level() >= DataSet.GetEquip(DataSet.GetItem(id).arg1).level){
			dropadr.text = string.Format(DataSet.text("ui_lv_eq_have_in_1"), DataSet.GetEquip(DataSet.GetItem(id).arg1).level);
		}else{
			dropadr.text = string.Format(DataSet.text("ui_lv_eq_have_in_1_h"), DataSet.GetEquip(DataSet.GetItem(id).arg1).level);
		}

	}

    /// <summary>
    /// Adds a plus sign only to positive values: 5 gives "+5", -3 gives "-3" and 0 gives "0".
    /// </summary>
    private string valueSined (int v)
    {
        if (v > 0) return "+" + v;
        return v.ToString();
    }

	/// <summary>
	/// An id of 0 counts as no equipment, with every bonus 0.
	/// </summary>
	private void UpdateAttrubutes(int lastEquipId, int nowEquipId)
	{
		Debug.Log("lastEquipId " + lastEquipId + "nowEquipId " + nowEquipId);

		config_equip lastEquip = lastEquipId == 0 ? null : DataSet.GetEquip(DataSet.GetItem(lastEquipId).arg1);

		config_equip nowEquip = nowEquipId == 0 ? null : DataSet.GetEquip(DataSet.GetItem(nowEquipId).arg1);

		// Each difference is new minus old, and only nonzero ones are shown: replacing an item
		// with atkPlus 10 by one with atkPlus 25 shows +15.
		int plusHp = (nowEquip == null ? 0 : nowEquip.maxhpPlus) - (lastEquip == null ? 0 : lastEquip.maxhpPlus);
		int plusAtk = (nowEquip == null ? 0 :nowEquip.atkPlus) - (lastEquip == null ? 0 : lastEquip.atkPlus);
		int plusEn = (nowEquip == null ? 0 :nowEquip.enPlus) - (lastEquip == null ? 0 : lastEquip.enPlus);
		int plusHit = (nowEquip == null ? 0 :nowEquip.hitPlus) - (lastEquip == null ? 0 : lastEquip.hitPlus);
		int plusEva = (nowEquip == null ? 0 :nowEquip.evaPlus)  - (lastEquip == null ? 0 : lastEquip.evaPlus);
		int plusCrit = (nowEquip == null ? 0 :nowEquip.criticalPlus) - (lastEquip == null ? 0 : lastEquip.criticalPlus);
		int plusPdef = (nowEquip == null ? 0 :nowEquip.pdefPlus)- (lastEquip == null ? 0 : lastEquip.pdefPlus);
		int plusMdef = (nowEquip == null ? 0 :nowEquip.mdefPlus) - (lastEquip == null ? 0 : lastEquip.mdefPlus);

		if (plusHp != 0) {
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_max_hp_1"), valueSined(plusHp)));
		}
		if(plusAtk != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_atk_1"),  valueSined(plusAtk)));
		}
		if(plusEn != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_nl_1"), valueSined(plusEn)));
		}
		if(plusHit != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_mz_1"),  valueSined(plusHit)));
		}
		if(plusEva != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_sb_1"),  valueSined(plusEva)));
		}
		if(plusCrit != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_bj_1"), valueSined(plusCrit)));
		}
		if(plusPdef != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_wf_1"), valueSined(plusPdef)));
		}
		if(plusMdef != 0){
			UIFactory.Instance.AddAttributeChanged (string.Format(DataSet.text("ui_ff_1"), valueSined(plusMdef)));
		}
	}

	/// <summary>
	/// An empty result string means success. The slot's new item is read from cd only after the
	/// server answered and compared with last_equip_id. The refresh calls after Close use only this
	/// object's fields and UIFactory, so clearing Instance does not stop them.
	/// </summary>
	public void OnEquipAck(Msg msg)
	{
		
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_EquipAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_EquipAck>();

		if (string.IsNullOrEmpty(ack.result))
		{

			UpdateAttrubutes(last_equip_id, this.cd.GetEquipID(equipsolt));
			Close();

			UIFactory.Instance.equippanel.CardInfo(cd);
			UIFactory.Instance.CardInfo(cd);
			UIFactory.Instance.FrushRobots();
            UIFactory.Instance.equippanel.UpdataMark();

			updatamarks(cd);


			// Any open replace confirmation is closed too.
			if(PopReplacePanel.Instance != null)
			{
				PopReplacePanel.Close();
			}

		}
		else
		{
			UIDialog.Open(DataSet.GetErrorString(ack.result), null, null);
			
		}
	}
	
	
	void OnDestroy()
	{
		// The panel Open closed in the frame it made another must not forget the new one.
		if (Instance == this)
			Instance = null;
	}



	/// <summary>
	/// Only one PopPanel exists at a time, so any previous one is closed first. The prefab is added
	/// under the object named UIFactory, and slot becomes equipsolt.
	/// </summary>
	public static PopPanel Open(int slot)
	{
		if (Instance != null)
		{
			// 返回指定页面先关闭已有页面
			Close();
		}
		
		Instance = NGUITools.AddChild(GameObject.Find("UIFactory"), (GameObject)Resources.Load("PopPanel")).GetComponent<PopPanel>();
		Instance.equipsolt = slot;
		return Instance;
	}



	
	/// <summary>
	/// Does nothing when no panel is open.
	/// </summary>
	public static void Close()
	{
		if (Instance == null)
		{
			return;
		}
		
		Destroy(Instance.gameObject);
		Instance = null;







	}


	/// <summary>
	/// Updatamarks the CardInfo.
	/// </summary>
	/// <param name="c">C.</param>
	public void updatamarks(GameCard c){
		
		//主角显示的红点标记
		
		UIFactory.Instance.spritemark[1].SetActive(false);
		
		UIFactory.Instance.spritemark[2].SetActive(false);
		
		UIFactory.Instance.spritemark[3].SetActive(false);
		
		// Mark 2 lights when the card has fewer than five stars and the package holds enough of
		// its star-up item, or when the card can advance. This method clears mark 1 and does not
		// set it again.
		if((c.star() < 5 && GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS()) >= c.GetAddStarItemCount())
		   
		   || c.CanAdvance()) {
			
			UIFactory.Instance.spritemark[2].SetActive(true);
			
		}
		
		// Mark 3 lights when any of the four slots allows an item that the card's level permits
		// and whose level is above the item now in that slot; an empty slot counts as level 0. A
		// level-20 card with a level-10 item in slot 0 is flagged if slot 0 allows a level-15
		// item.
		bool betterEquipFound = false;
		
		int equipLvs = c.GetEquipID(0) == 0 ? 0 : DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(0)).arg1).level;
		
		int equipLvs1 = c.GetEquipID(1) == 0 ? 0 : DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(1)).arg1).level;
		
		int equipLvs2 = c.GetEquipID(2) == 0 ? 0 : DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(2)).arg1).level;
		
		int equipLvs3 = c.GetEquipID(3) == 0 ? 0 : DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(3)).arg1).level;
		
		int[] equipLevels = {equipLvs, equipLvs1, equipLvs2, equipLvs3};
		
		for (int i = 0; i < 4; i++) {
			string str = RobotEquipPanel.EquipStr(i);
			
			List<int> slotEquips = PopPanel.CardPartEquipmentsForTips(c, str);
			
			int slotEquipCount = slotEquips.Count;
			
			
			for (int j = 0; j < slotEquipCount; j++) {
				
				if(DataSet.GetEquip(DataSet.GetItem(slotEquips[j]).arg1).level <= c.level()
				   && DataSet.GetEquip(DataSet.GetItem(slotEquips[j]).arg1).level > equipLevels[i]

				   ){		
					betterEquipFound = true;
				}
            }		
            
        }
		
		if(betterEquipFound)
		{
			
			UIFactory.Instance.spritemark[3].SetActive(true);
		}
    }
}
