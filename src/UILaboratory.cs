/*
 * Runs the laboratory screen, a singleton NGUI panel with three tabs (storage, parts compounding
 * and equipment compounding) over the local player's package. Each tab handler sets index, picks a
 * list from IDN and passes it to Frush, which rebuilds the grid of CallProps cells kept in
 * PropsObj. Later server replies call FrushProps to refresh those same cells, so PropsObj and
 * mainshowlist must stay in step. StateMarks and UpdateMark drive the badges on the tabs, and the
 * Ack handlers react to use, sell, sweep and ticket-purchase replies. Open and Close manage the
 * single instance held in Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static GamePlayer;
using UnityEngine;
using System.Linq;
public class UILaboratory : MonoBehaviour {
	public UISprite robotcompoundmark;		//合成界面合成提示
	public UISprite equipcompoundmark;		//装备界面合成提示

	public GameObject grid;
	public GameObject props;
	/// <summary>
	/// Holds the CallProps cells that Frush created, in grid order; FrushProps indexes it in
	/// parallel with mainshowlist.
	/// </summary>
	public ArrayList PropsObj = new ArrayList();	//道具类数组 

	public UILabel gold;		//金币数量显示
	public UILabel diamond;		//点卷数量显示
	public UIButton addgold;	//增加金币按钮
	public UIButton adddiamond;	//增加点卷按钮

	public UIImageButton btnback;	//返回按钮
	public UIButton[] btntab;		//上方标签按钮

	public StoragePanel storagepanel;		//标签页储存
	public PartsPanel partspanel;		//标签页机械合成
	public EquipmentPanel equipmentpanel;		//标签页装备强化

	public GameObject threepanel;//主界面中包含三个界面的背景（以便于关闭）

	public GameObject poppanels;		//点击弹出界面中大背景
	public GameObject movepanel;		//适应白色大背景走动

	public PopStoragePanel popstoragepanel;		//点击物品弹出的框（储存）物品属性可setactive false
	public PopPartsPanel poppartspanel;		//点击物品弹出的框（机器部件）
	public PopEquipmentPanel popequipmentpanel;		//点击物品弹出的框（装备强化）

	public SaleNumSetPanel numsetpanel;	//出售物品数量选择框

	public class IDAndNum
	{
		public int id;
		public int num;//id和道具同类中拥有数量
	}

	/// <summary>
	/// The list currently shown; Frush builds one cell per entry and FrushProps walks the cells by
	/// the same index.
	/// </summary>
	public List<IDAndNum> mainshowlist = new List<IDAndNum>();//三个界面通用物品数据

	/// <summary>
	/// 0 is storage, 1 parts and 2 equipment, set by the tab handlers; Frush uses it to choose the
	/// badge rule and ReCreateIfZero to choose what to rebuild.
	/// </summary>
	public int index = 0;	//判断是哪个界面
	/// <summary>
	/// Id of the item the player last chose; ReCreateIfZero, FrushProps and ShowChosen read it.
	/// </summary>
	public int propsid;

	public virtual void OnSweep(string name, string s)
	{
	}

	void Start()
	{
		this.gameObject.AddComponent<ItemSweepSingle>();
		// Starts with the storage list (IDN type 3), matching index 0.
		mainshowlist = IDN(3);


		string golddisplay;
		// Amounts up to 1,000,000 show in full; above that the localized text gets gold / 10000 by
		// integer division, so 1,234,567 passes 123.
		if(GamePlayer.LocalPlayer.gold <= 1000000)
		{
			golddisplay = GamePlayer.LocalPlayer.gold.ToString();
		}
		else
		{
			golddisplay = string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);//第一次运行需要
		}
		
		gold.text = golddisplay;
		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
		//增加金币
		UIEventListener.Get(addgold.gameObject).onClick = OnAddGold;
		//增加点卷
		UIEventListener.Get(adddiamond.gameObject).onClick = OnAddDiamond;
		//返回按钮
		UIEventListener.Get(btnback.gameObject).onClick = OnBack;
		//储存按钮
		UIEventListener.Get(btntab[0].gameObject).onClick = OnStorage;
		UIEventListener.Get(btntab[1].gameObject).onClick = OnCompoundParts;
		UIEventListener.Get(btntab[2].gameObject).onClick = OnUpEquipments;
		UpdateMark();
	}
	void Update()
	{
		
	}

	//刷新金币数和点卷数
	public void UpdateMoney()
	{
		string golddisplay;
		if (GamePlayer.LocalPlayer.gold <= 1000000)
		{
			golddisplay = GamePlayer.LocalPlayer.gold.ToString();
		}
		else
		{
			// Same rule and localized text as Start, so the shake plays only when the amount changes.
			golddisplay = string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
		}
		// Both comparisons read the old label text, so they must run before the assignments at the
		// end of the method.
		if (gold.text != golddisplay)
		{
			iTween.ShakeScale( gold.gameObject, iTween.Hash("amount",new Vector3(1.2f,1.2f,0),
			                                      "islocal", true, "time", 0.3f, "delay", 0.1f));
		}
		if (diamond.text != GamePlayer.LocalPlayer.diamond.ToString())
		{
			iTween.ShakeScale( diamond.gameObject, iTween.Hash("amount",new Vector3(1.2f,1.2f,0),
			                                                   "islocal", true, "time", 0.3f, "delay", 0.1f));
		}

		gold.text = golddisplay;
		diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
	}

	/// <summary>
	/// Set by StateMarks when a part reaches 20; UpdateMark reads it and clears it.
	/// </summary>
	private static bool cancomp = false;
	/// <summary>
	/// OnUseItemAck reads it and resets it to false after every reply.
	/// </summary>
	public static bool isbox;
	//检测是否有可合成的，有的话提示machanics合成有上角提示
	public static bool StateMarks()
	{
		// Returns true as soon as any part not on a card (IDN type 1) has a count of 20 or more,
		// also setting cancomp; otherwise it is true only if some item can be compounded now (IDN
		// type 6).
		bool comporequip = false;
		for(int i = 0; i < IDN(1).Count;i++)
		{
			if(IDN(1)[i].num >= 20)
			{
				cancomp = true;
				comporequip = true;
				return comporequip;
			}
		}
		if(IDN(6).Count != 0)
		{
			comporequip = true;
		}
		return comporequip;
	}
	public void UpdateMark()
	{
		// Called only for its side effect on cancomp; the return value is ignored and the
		// equipment badge recomputes IDN(6) itself.
		StateMarks();
		// Both badges are hidden first, so each one shows only when its condition holds on this
		// call.
		robotcompoundmark.gameObject.SetActive(false);
		equipcompoundmark.gameObject.SetActive(false);
		if(cancomp == true)
		{
			robotcompoundmark.gameObject.SetActive(true);
			// Cleared so the next call starts from false, since StateMarks only ever sets it to
			// true.
			cancomp = false;
		}
		if(IDN(6).Count != 0)
		{
			equipcompoundmark.gameObject.SetActive(true);
		}
	}



	//增加金币按钮
	public void OnAddGold(GameObject go)
	{
		BuyAttentionPanel.type = 0;
		BuyAttentionPanel.Open();
	}
	//增加点卷按钮
	public void OnAddDiamond(GameObject go)
	{
		// Closes this screen before opening the top-up panel; OnBack does the same before
		// returning to MainTable.
		Close();
		TopUpPanel.Open();
	}


	//返回	
	public void OnBack(GameObject go)
	{
		Close();
		MainTable.Open();
	}
	//下方标签按钮
	public void OnStorage(GameObject go)
	{
		// Each tab handler follows the same steps: show the three-panel background, activate only
		// its own panel, hide any popup, load its list and rebuild the grid.
		index = 0;
		threepanel.gameObject.SetActive(true);
		storagepanel.SetAct(true);
		partspanel.SetAct(false);
		equipmentpanel.SetAct(false);
		poppanels.gameObject.SetActive(false);
		
		mainshowlist = IDN(3);

		Frush(mainshowlist);
		// Turns on tab 3 of the storage panel's filter toggles, both now and as its starting
		// state.
		storagepanel.tab[3].GetComponent<UIToggle>().value = true;
		storagepanel.tab[3].GetComponent<UIToggle>().startsChecked = true;

		// Only the x coordinate is checked; when it is off zero the panel slides back to local (0,
		// 10, 0) over 0.3 s after a 0.1 s delay.
		if(movepanel.transform.localPosition.x != 0)
		{
			iTween.MoveTo(movepanel, iTween.Hash("position",new Vector3(0, 10, 0),
			                                                       "islocal", true, "time", 0.3f, "delay", 0.1f));
		}


	}
	public void OnCompoundParts(GameObject go)
	{
		index = 1;
		threepanel.gameObject.SetActive(true);
		storagepanel.SetAct(false);
		partspanel.SetAct(true);
		equipmentpanel.SetAct(false);
		poppanels.gameObject.SetActive(false);
		// Parts not used by any card, most-owned first; Frush marks those with a count of 20 or
		// more.
		mainshowlist = IDN(1);
		Frush(mainshowlist);

		if(movepanel.transform.localPosition.x != 0)
		{
			iTween.MoveTo(movepanel, iTween.Hash("position",new Vector3(0, 10, 0),
			                                                       "islocal", true, "time", 0.3f, "delay", 0.1f));
		}


	}

	public void OnUpEquipments(GameObject go)
	{
		index = 2;
		threepanel.gameObject.SetActive(true);
		storagepanel.SetAct(false);
		partspanel.SetAct(false);
		equipmentpanel.SetAct(true);
		poppanels.gameObject.SetActive(false);
		// Items compoundable now come first, then the rest by quality; Frush marks the IDN(6)
		// ones.
		mainshowlist = cancomgofirst();
		Frush(mainshowlist);

		if(movepanel.transform.localPosition.x != 0)
		{
			iTween.MoveTo(movepanel, iTween.Hash("position",new Vector3(0, 10, 0),
			                                     "islocal", true, "time", 0.3f, "delay", 0.1f));
		}
	}

	public int qsort(IDAndNum a,IDAndNum b)		//for sort by quality, higher first
	{
		// Higher quality sorts first: it returns 1 when a is lower so that b goes ahead; equal
		// quality returns 0, leaving the order to List.Sort, which is not stable.
		if(DataSet.GetItem(a.id).quality < DataSet.GetItem(b.id).quality)
		{
			return 1;
		}
		if(DataSet.GetItem(a.id).quality > DataSet.GetItem(b.id).quality)
		{
			return -1;
		}
		if(DataSet.GetItem(a.id).quality == DataSet.GetItem(b.id).quality)
		{
			return 0;
		}
		return 0;
	}
	public List<IDAndNum> cancomgofirst()	//compoundable items first, the rest by quality, higher first
	{
		// Builds the list in two passes: every IDN(6) entry in package order, then IDN(5) sorted
		// by quality, skipping any id already taken from IDN(6) so no id appears twice. Example:
		// IDN(6) = [7] and IDN(5) = [3, 7, 9] give 7, then 3 and 9 by quality.
		List<IDAndNum> show = new List<IDAndNum>();
		List<IDAndNum> tmp= new List<IDAndNum>();
		List<IDAndNum> tmp2= new List<IDAndNum>();
		tmp = IDN(5);
		tmp.Sort(qsort);
		tmp2 = IDN(6);
		for(int x = 0; x < tmp2.Count; x++)
		{
			show.Add(tmp2[x]);
		}
		int count = tmp.Count;
		bool con = false;
		for(int i = 0; i < count; i++)
		{
			foreach(IDAndNum item in tmp2)
			{
				if(tmp[i].id == item.id)
				{
					con = true;
				}
			}
			if(con == false)
			{
				show.Add(tmp[i]);
			}
			// Reset for the next candidate; without it one match would hide every later entry.
			con = false;
		}
		return show;
	}

	public static int GetItemComCount(int item_id)          // 获取可合成当前道具的数量
	{
		// Counts how many whole sets of all three materials the package holds by testing count+1
		// sets until one fails. Example: with item3 covered, needing 2 of item1 and 5 of item2
		// while owning 7 and 12, one set passes, two sets need 4 and 10 and pass, and three sets
		// need 6 and 15 and fail, so it returns 2. Items whose canCompound is not 1 return 0.
		int count = 0;
		config_item item = DataSet.GetItem(item_id);
		if (item.canCompound == 1)
		{
			while (true)
			{
				if (GamePlayer.LocalPlayer.Package.ItemNumber(item.item1) >= item.num1 * (count + 1) &&
				    GamePlayer.LocalPlayer.Package.ItemNumber(item.item2) >= item.num2 * (count + 1) &&
				    GamePlayer.LocalPlayer.Package.ItemNumber(item.item3) >= item.num3 * (count + 1))
				{
					count++;
				}
				else
				{
					break;
				}
			}
		}
		return count;
	}

	/// <summary>
	/// The item chosen here, its icon and name shown on a popup; 0 while closed or none is chosen.
	/// </summary>
	public static int ShowChosen(UITexture image, UILabel itemname)
	{
		int id = Instance != null ? Instance.propsid : 0;
		// With no open instance or no chosen item, the image and label are left unchanged.
		if (id != 0)
		{
			config_item item = DataSet.GetItem(id);
			image.mainTexture = ResourceManager.LoadIcon(item.icon);
			itemname.text = item.name;
		}
		return id;
	}

	public static int numsort(IDAndNum a, IDAndNum b)//for sort - for parts and Equipments
	{
		// Larger count first, using the same 1/-1/0 convention as qsort.
		if(a.num<b.num)
		{
			return 1;
		}
		if(a.num>b.num)
		{
			return -1;
		}
		if(a.num==b.num)
		{
			return 0;
		}
		return 0;
	}
	public static List<IDAndNum> IDN(int type)	//for main show - as sort type(0--all; 1--parts not on cards; 2--equipment; 3--packageBasic; 4--parts; 5--compoundable with some material; 6--compoundable now; 8--gems);
	{
		// Item ids are the array index + 1: Package.items[i] is the owned count of item i+1 and
		// DataSet.GetItem(i+1) is its config. Entries with count 0 are skipped in every mode
		// except 5 and 6, which look at materials instead and store num 0. A type not handled
		// here, such as 7, returns null, which Frush treats as nothing to show.
		List<IDAndNum> result = new List<IDAndNum>();
		result.Clear();
		int length = GamePlayer.LocalPlayer.Package.items.Length;
		if(type == 0)
		{
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				// Every owned item except those of item type 4.
				if(num != 0 && type_ != 4)
				{
					IDAndNum a = new IDAndNum();
					a.id = i + 1;
					a.num = num;
					result.Add(a);
				}
			}
			return result;
		}
		if(type == 1)	//Parts
		{
			// A part is left out when its id equals the ssId of any card's base data; the flag is
			// reset after each part.
			bool iscarded = false;
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				if(num != 0 && type_ == 2) 
				{
					for(int j = 0; j < GamePlayer.LocalPlayer.Package.cards.Count; j++)
					{
						if(i+1 == GamePlayer.LocalPlayer.Package.cards[j].BaseData().ssId)
						{
							iscarded = true;
						}
					}
					if(iscarded == false)
					{
						IDAndNum a = new IDAndNum();
						a.id = i + 1;
						a.num = num;
						result.Add(a);
					}
					iscarded = false;
				}
			}
			result.Sort(numsort);
			return result;
		}
		if(type == 2)//Equipments
		{
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				if(num != 0 && type_ == (int)ItemType.eIT_Equip)
				{
					IDAndNum a = new IDAndNum();
					a.id = i + 1;
					a.num = num;
					result.Add(a);
				}
			}
			return result;
		}
		if(type == 3)//Mainshow
		{
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				if(num != 0)
				{
					// Only item types 0 and 3 appear on the storage tab's main list.
					if(type_ == 0 || type_ == 3)
					{
						IDAndNum a = new IDAndNum();
						a.id = i + 1;
						a.num = num;
						result.Add(a);
					}
				}
			}
			return result;
		}
		else if(type == 4)//All parts
		{
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				if(num != 0 && type_ == 2) 
				{
					IDAndNum a = new IDAndNum();
					a.id = i + 1;
					a.num = num;
					result.Add(a);
				}
			}
			return result;
		}
		else if(type == 5)//Parts can comp
		{
			// An item qualifies when at least one of its non-zero materials is owned at all,
			// whatever the required amounts.
			bool canshow1 = false;
			bool canshow2 = false;
			bool canshow3 = false;
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				if(DataSet.GetItem(i+1).canCompound == 1)
				{
					if(num != 0)
					{
					}
					if(DataSet.GetItem(i+1).item1 != 0 && GamePlayer.LocalPlayer.Package.ItemNumber(DataSet.GetItem(i+1).item1) != 0)
					{
						canshow1 = true;
					}
					if(DataSet.GetItem(i+1).item2 != 0 && GamePlayer.LocalPlayer.Package.ItemNumber(DataSet.GetItem(i+1).item2) != 0)
					{
						canshow2 = true;
					}
					if(DataSet.GetItem(i+1).item3 != 0 && GamePlayer.LocalPlayer.Package.ItemNumber(DataSet.GetItem(i+1).item3) != 0)
					{
						canshow3 = true;
					}
					if(canshow1 || canshow2 || canshow3)
					{
						IDAndNum a = new IDAndNum();
						a.id = i + 1;
						a.num = 0;
						result.Add(a);
						canshow1 = false;
						canshow2  = false;
						canshow3 = false;
					}
					canshow1 = false;
					canshow2  = false;
					canshow3 = false;
				}
			}
			return result;
		}
		else if(type == 6)//Equipments can comp
		{
			// An item qualifies only when each material slot is either empty (id 0) or owned in at
			// least its required amount, so an item with all three slots empty always qualifies.
			bool canshow1 = false;
			bool canshow2 = false;
			bool canshow3 = false;
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				if(DataSet.GetItem(i+1).canCompound == 1)
				{
					if(num != 0)
					{
					}
					if(DataSet.GetItem(i+1).item1 !=0)
					{
						if(GamePlayer.LocalPlayer.Package.ItemNumber(	DataSet.GetItem(i+1).item1) >= DataSet.GetItem(i+1).num1)
						{
							canshow1 = true;
						}
					}
					else
					{
						canshow1 = true;
					}

					if(DataSet.GetItem(i+1).item2 !=0)
					{
						if(GamePlayer.LocalPlayer.Package.ItemNumber(	DataSet.GetItem(i+1).item2) >= DataSet.GetItem(i+1).num2)
						{
							canshow2 = true;
						}
					}
					else
					{
						canshow2 = true;
					}
					if(DataSet.GetItem(i+1).item3 !=0)
					{
						if(GamePlayer.LocalPlayer.Package.ItemNumber(	DataSet.GetItem(i+1).item3) >= DataSet.GetItem(i+1).num3)
						{
							canshow3 = true;
						}
					}
					else
					{
						canshow3 = true;
					}
					if(canshow1)
					{
						if(canshow2)
						{
							if(canshow3)
							{
								IDAndNum a = new IDAndNum();
								a.id = i + 1;
								a.num = 0;
								result.Add(a);
								canshow1 = false;
								canshow2  = false;
								canshow3 = false;
							}
						}
					}
					canshow1 = false;
					canshow2  = false;
					canshow3 = false;
				}
			}
			return result;
		}
		else if(type == 8)//Gems
		{
			for(int i = 0; i < length; i++)
			{
				int num = GamePlayer.LocalPlayer.Package.items[i];
				int type_ = DataSet.GetItem(i+1).type;
				if(num != 0 && type_ == 5)
				{
					IDAndNum a = new IDAndNum();
					a.id = i + 1;
					a.num = num;
					result.Add(a);
				}
			}
			return result;
		}
		return null;
	}
	//打开相应界面时对应信息的刷新
	public void Frush(List<IDAndNum> list)
	{
		// The compoundable-now list is read once up front for the equipment badges.
		List<IDAndNum> _canequiporrobot = new List<IDAndNum>();
		_canequiporrobot.Clear();
		_canequiporrobot = IDN(6);

		// Old cells are destroyed and forgotten before the null check, so a null list leaves the
		// grid empty.
		if(PropsObj.Count != 0)
		{
			for(int i = 0; i < PropsObj.Count; i++)
			{
				CallProps call = PropsObj[i] as CallProps;
				GameObject.Destroy(call.gameObject);			
			}
			PropsObj.Clear();
		}
		if(list == null)
		{
			return;
		}
		int length = list.Count;
			
		grid.AddMissingComponent<SpringPanel>().target = new Vector3(0, -30, 0);
		grid.AddMissingComponent<SpringPanel>().enabled = true;
		for (int i = 0; i < length; i++)
		{
			CallProps _calls = grid.AddChild(props).GetComponent<CallProps>();
			// Four columns 110 apart starting at x = -165, and rows 110 apart going down from y =
			// 200; entry 5 sits at column 1, row 1, which is (-55, 90, 0).
			_calls.transform.localPosition = new Vector3(-165 + (i % 4) * 110, 200 - (i / 4) * 110, 0);
			if(index == 1)	//machanics
			{
				// On the parts tab, a count of 20 or more marks the cell.
				if(list[i].num >= 20)
				{
					_calls.canmark.gameObject.SetActive(true);
				}
			}
			if(index == 2)
			{
				for(int j = 0; j < _canequiporrobot.Count; j++)
				{
					if(list[i].id == _canequiporrobot[j].id)
					{
						_calls.canmark.gameObject.SetActive(true);
					}
				}
			}
			_calls.index = list[i].id;
			_calls.name = "Item" + list[i].id;
			_calls.PropsInfo();
			PropsObj.Add(_calls);
			// With fewer than 12 entries, dragging on the cells is turned off, so the grid does
			// not scroll.
			if(length < 12)
			{
				_calls.GetComponent<UIDragScrollView>().enabled = false;
			}
		}
	}
	//当道具数量改变时可能会导致某个道具消失，应当重新加载
	public void ReCreateIfZero()
	{
		// Acts only when the chosen item is gone from the package. Storage rebuilds with the
		// filter that matches the storage popup's sltclassfiy and hides that popup, parts reopens
		// its tab and hides its popup, and the equipment tab is left as it is.
		if (GamePlayer.LocalPlayer.Package.ItemNumber(propsid) == 0)
		{
			if(index == 0)//storage
			{
				if(popstoragepanel.sltclassfiy == 0)
				{
					storagepanel.OnAll(null);
				}
				if(popstoragepanel.sltclassfiy == 1)
				{
					storagepanel.OnParts(null);
				}
				if(popstoragepanel.sltclassfiy == 2)
				{
					storagepanel.OnEquipments(null);
				}
				if(popstoragepanel.sltclassfiy == 3)
				{
					storagepanel.OnProps(null);
				}
				if(popstoragepanel.sltclassfiy == 4)
				{
					storagepanel.OnDiam(null);
				}
				popstoragepanel.gameObject.SetActive(false);
			}
			if(index == 1)//machanics
			{
				OnCompoundParts(null);
				poppartspanel.gameObject.SetActive(false);
			}
			if(index == 2)//equips
			{

			}
		}
	}


	//刷新道具的数量、是否可合成提示
	public void FrushProps()
	{
		// Runs first so an emptied item is removed before the cells are walked.
		ReCreateIfZero();
		List<IDAndNum> _canequiporrobot = new List<IDAndNum>();
		_canequiporrobot.Clear();
		_canequiporrobot = IDN(6);
		// Relies on PropsObj holding at least mainshowlist.Count cells, as Frush leaves it.
		for (int count = mainshowlist.Count, i = 0; i < count; i++)
		{
			CallProps _calls = PropsObj[i] as CallProps;
			_calls.PropsInfo();
			_calls.canmark.gameObject.SetActive(false);

			// The chosen item's cell gets OnClick again after PropsInfo has updated it.
			if(_calls.index == this.propsid)
			{
				_calls.OnClick();
			}
			// Badges here follow IDN(6) on every tab, unlike Frush's count rule for the parts tab.
			for(int j=0; j < _canequiporrobot.Count;j++)
			{
				if(_calls.index == _canequiporrobot[j].id)
				{
					_calls.canmark.gameObject.SetActive(true);
				}
			}
		}
	}

	//使用道具应答
	public void OnUseItemAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_UseItemAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_UseItemAck>();
		// Only 1 refreshes the cells; -1, -2 and 0 each open their own error dialog, and any other
		// code shows nothing.
		if (ack.result == 1)
		{
			// isbox suppresses the success dialog for one reply, and is cleared after any reply.
			if (!isbox)
			{
				UIDialog.Open( DataSet.text("ui_use_success"));
			}

			FrushProps();
		}
		else if (ack.result == -1)
		{
			UIDialog.Open(	"没有此道具");
		}
		else if (ack.result == -2)
		{
			UIDialog.Open("道具不可使用");
		}
		else if (ack.result == 0)
		{
			UIDialog.Open("错误的道具id");
		}
		isbox = false;
	}
	//出售物品相应
	public void OnSellItemAck(Msg msg)
	{
		Engine.HideWaitingUI();
		GamePlayer.Msg_s2c_SellItemAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_SellItemAck>();
		if(ack.result == 1)
		{
			// On success the quantity panel closes, then the cells and the money labels are
			// refreshed.
			numsetpanel.gameObject.SetActive(false);
			UIDialog.Open(DataSet.text("ui_sale_success"));
			FrushProps();
			UpdateMoney();//金币和点卷的刷新
		}
		else if(ack.result == -1)
		{
			UIDialog.Open("没有这个道具!");
		}
		else if(ack.result == -2)
		{
			UIDialog.Open("卖出失败返回-2!");
		}
		else if(ack.result == 0)
		{
			UIDialog.Open("错误的道具id!");
		}
	}

	void OnDestroy()
	{
		// Clears the singleton so that Open builds a new screen next time.
		Instance = null;
	}

	
	//单例化界面
	public static UILaboratory Instance = null;
	/// <summary>
	/// Returns the existing instance if there is one; otherwise it instantiates UIList entry 7
	/// under the UI root and stores its UILaboratory.
	/// </summary>
	public static UILaboratory Open()
	{
		if (Instance != null)
		{
			return Instance;
		}
		Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[7]).GetComponent<UILaboratory>();
		return Instance;
	}
	public static void Close()
	{
		// Re-enables the audio on the UIManager object, which UIManager.Start disables, even when
		// no instance exists.
		GameObject.Find("UIManager").audio.enabled = true;
		if (Instance == null)
			return;
		GameObject.Destroy(Instance.gameObject);
		Instance = null;
	}

	
	/// <summary>
	/// True while a batch of sweeps is in progress; quicktime counts the replies received so far in
	/// that batch.
	/// </summary>
	public bool onekeytensweep = false;
	private int quicktime = 0; 
	public void OnQuickBattleAck(Msg msg)
	{
		Debug.Log("扫荡返回");
		Engine.HideWaitingUI();
		GameWorld.Msg_s2c_SweepLevelAck ack = msg.BodyToObject<GameWorld.Msg_s2c_SweepLevelAck>();
		if (onekeytensweep == true)
		{
			int one = GamePlayer.LocalPlayer.Package.ItemNumber(41);

			// A failed sweep shows its error instead of a gain, and still counts toward the batch.
			if (!string.IsNullOrEmpty(ack.result))
			{
				UIDialog.Open(DataSet.GetErrorString(ack.result));
			}
			else if(PopQuickBattleGainPanel.Open () != null)
			{
				// quicktime is passed before it is incremented, so the first reply of a batch
				// shows as 0.
				PopQuickBattleGainPanel.Instance.TenBattleShow(ack.items,ack.ext_items, ack.exp, ack.gold, quicktime);
			}
			else
			{		
				PopQuickBattleGainPanel.Open().TenBattleShow(ack.items, ack.ext_items, ack.exp, ack.gold, quicktime);

			}
			quicktime ++;
			// The batch ends after 10 replies when ItemSweepSingle.Instance.dify is 0, or after 3
			// when it is 1; then the counter and flag reset and the grid is rebuilt and refreshed
			// once.
			if(ItemSweepSingle.Instance.dify == 0)
			{
				if(quicktime == 10)
				{
					quicktime = 0;
					onekeytensweep = false;
					Frush(mainshowlist);
					FrushProps();
				}
			}
			if(ItemSweepSingle.Instance.dify == 1)
			{
				if(quicktime == 3)
				{
					quicktime = 0;
					onekeytensweep = false;
					Frush(mainshowlist);
					FrushProps();
				}
			}	
		}
		else
		{
			// A single sweep shows its gains and rebuilds the grid only on success; an error shows
			// its message instead.
			if (string.IsNullOrEmpty(ack.result))
			{
				PopQuickBattleGainPanel.Open().QuickBattleResultInfo(ack.items, ack.ext_items, ack.exp, ack.gold);
				int one = GamePlayer.LocalPlayer.Package.ItemNumber(41);
				Frush(mainshowlist);
			}
			else
			{
				UIDialog.Open(DataSet.GetErrorString(ack.result));
			}
		}
	}

	public void OnBuyLevelTicketAck(GamePlayer.Msg_s2c_BuyLevelTicketAck msg)
	{
		Engine.HideWaitingUI();
		if (string.IsNullOrEmpty(msg.error))
		{
			// The price comes from instance_elite_buy_cost indexed by this gate's reset count,
			// clamped to the last entry: with 3 costs, a count of 1 uses entry 1 and a count of 5
			// uses entry 2.
			int cost = GamePlayer.LocalPlayer.level_reset_count[ItemSweepSingle.Instance.gateid - 1] >= DataSet.world.instance_elite_buy_cost.Length? DataSet.world.instance_elite_buy_cost[DataSet.world.instance_elite_buy_cost.Length - 1] : DataSet.world.instance_elite_buy_cost[GamePlayer.LocalPlayer.level_reset_count[ItemSweepSingle.Instance.gateid - 1]];
			// The purchase is reported through TDGAItem.OnPurchase as quantity 1 at that cost.
			TDGAItem.OnPurchase("重置副本", 1, cost);
			UIDialog.Open (DataSet.text ("ui_bss"));
			UpdateMoney();
		}
		else
		{
			UIDialog.Open (DataSet.GetErrorString(msg.error));
		}
	} 
}
