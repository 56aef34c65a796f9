/*
 * Team setup popup with six slots. Slots 0 to 4 take mechs from the local package, and slot 5
 * takes a mech stationed by a union member. rtid and rtname hold the chosen ids and names: Open
 * fills them from the caller, and Start reloads slot 5 from MapInfo. Picking works in two steps:
 * card or barracksrobotinfo holds the pending pick, then an OnSet handler places it in a slot and
 * clears it. OnConfirm writes rtid into MapInfo and the team display, while OnOwn and OnFri swap
 * the package and union lists and enable the matching slots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class PopVFightingSetGroup6 : MonoBehaviour {
	public GameObject father ;
	public GameObject son ;
	public GameObject son2 ;
	public ArrayList robotObj=new ArrayList();//机甲存储
	public ArrayList unionrobotObj=new ArrayList();//联盟驻守机甲存储

	public UIButton ownrt;//己方按钮
	public UIButton frirt;//联盟成员按钮

	public UIImageButton btnback;
	public UIImageButton confirm;
  public UIImageButton[] robotset;
  public UISprite[] kuang;

  public GameObject[] stars1;
  public GameObject[] stars2;
  public GameObject[] stars3;
  public GameObject[] stars4;
  public GameObject[] stars5;
  public GameObject[] stars6;
  public UITexture[] image;
  public UISprite[] lv;
  public BitmapFont[] showlevel;
  public UISprite[] hp;
  public UISprite[] en;
	/// <summary>
	/// Slot ids, where 0 means empty. Indices 0 to 4 hold package mechs and index 5 holds the union
	/// mech.
	/// </summary>
	public long[] rtid=new long[6];
	public string[] rtname=new string[]{"","","","","",""};

	/// <summary>
	/// Pending package pick. Each of OnSet1 to OnSet5 places it and sets it back to null.
	/// </summary>
	public GameCard card;
  /// <summary>
  /// Pending union pick. OnSet6 places it and sets it back to null.
  /// </summary>
  public CardInfo barracksrobotinfo;

	/// <summary>
	/// Set by OnGetUnionMemberAck and null until that runs, so the union list is empty before then.
	/// </summary>
	public GameUnion.MemberInfo[] members;

	/// <summary>
	/// The one open popup. Open returns it when it is set, and Close and OnDestroy reset it.
	/// </summary>
	static public  PopVFightingSetGroup6 Instance=null;

	// Use this for initialization
	void Start () {
		// A nonzero id in MapInfo slot 5 means a union mech is already assigned. Its button is
		// disabled and the id is copied into rtid[5].
		if(MapInfo.Info.cards[5]!=0){
			robotset[5].isEnabled=false;
			rtid[5]=MapInfo.Info.cards[5];
			// A borrowed mech is a member's CardInfo, not a local GameCard: it keeps the caller's name.
			GameCard bcard=ObjectManager.Find<GameCard>(rtid[5]);
			if(bcard!=null)
      rtname[5]=bcard.GetName();
		}

		// The package list is built here and then built again by OnOwn(null) below.
		UpdateRobotListWithNoSelect();

		if(GameUnion.Instance!=null){
			// Asks the server for the union member list. Until OnGetUnionMemberAck fills members,
			// the union tab lists nothing.
			Client.Instance.SendMessage(GameUnion.Instance.GetID(), (int)GameUnion.MsgType.eMT_c2s_GetMemberList, null);
		}

		UIEventListener.Get(ownrt.gameObject).onClick=OnOwn;
		UIEventListener.Get(frirt.gameObject).onClick=OnFri;
		UIEventListener.Get(btnback.gameObject).onClick=OnBack;
		UIEventListener.Get(confirm.gameObject).onClick=OnConfirm;
    UIEventListener.Get(robotset[0].gameObject).onClick=OnSet1;
    UIEventListener.Get(robotset[1].gameObject).onClick=OnSet2;
    UIEventListener.Get(robotset[2].gameObject).onClick=OnSet3;
    UIEventListener.Get(robotset[3].gameObject).onClick=OnSet4;
    UIEventListener.Get(robotset[4].gameObject).onClick=OnSet5;
    UIEventListener.Get(robotset[5].gameObject).onClick=OnSet6;

    // Bars start empty. RefreshGroup and OnSet6 fill them as slots change.
    for (int i = 0; i < 6; i++) {
      hp[i].fillAmount=0;
      en[i].fillAmount=0;
    }
    // Opens on the own-package view. OnOwn also disables slot 5's button, whatever the check above
    // did.
    OnOwn(null);
    // Without a union, the union tab and slot 5 are hidden entirely.
    if (GameUnion.Instance==null) {
      frirt.gameObject.SetActive(false);
      robotset[5].gameObject.SetActive(false);
    }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Own view: the package rows are shown, and only slots 0 to 4 respond to clicks.
	/// </summary>
	public void OnOwn(GameObject go){
		UpdateRobotListWithNoSelect();
		robotset[0].isEnabled=true;
		robotset[1].isEnabled=true;
		robotset[2].isEnabled=true;
		robotset[3].isEnabled=true;
		robotset[4].isEnabled=true;
		robotset[5].isEnabled=false;
	}
	/// <summary>
	/// Union view: the union rows replace the package rows, and only slot 5 responds to clicks.
	/// </summary>
	public void OnFri(GameObject go){
		UpdateUnionRobotList();
		robotset[0].isEnabled=false;
		robotset[1].isEnabled=false;
		robotset[2].isEnabled=false;
		robotset[3].isEnabled=false;
		robotset[4].isEnabled=false;
		robotset[5].isEnabled=true;
	}
	public void OnBack(GameObject go){
		Close();
	}

  public void OnConfirm(GameObject go){
    // MapInfo now holds the same array object as rtid, not a copy.
    MapInfo.Info.cards=rtid;
    // Passes ids only, so TeamGroup6 draws every slot through its card-id path.
    UIVFighting.Instance.teamgroup6.GroupInfo(rtid,null);
    Close();
  }

	// 更新机甲列表, 用于背包变动时的更新
	public void UpdateRobotListWithNoSelect() {
    
		// Both lists are destroyed, so only one kind of row is on screen at a time.
		DestroyRobotList();
		DestroyUnionRobotList();

    int count=GamePlayer.LocalPlayer.Package.cards.Count;
    
		for (int i = 0; i < count; i++) {
			GameCard mecha=GamePlayer.LocalPlayer.Package.cards[i];
			CallRobot cr=NGUITools.AddChild(this.father, this.son).GetComponent<CallRobot> ();
			// Rows stack downward 120 units apart from y=210, so row 0 sits at 210 and row 2 at
			// -30.
			cr.transform.localPosition=new Vector3(0, 210-120*i, 0);
			cr.RobotInfo(mecha);
			robotObj.Add(cr);
		}
	}

	public void DestroyRobotList() {
		if (robotObj.Count != 0) {
			for(int i=0;i<robotObj.Count;i++){
				CallRobot tr=robotObj[i] as CallRobot;
				UnityEngine.Object.Destroy(tr.gameObject);
			}
			robotObj.Clear();
		}
	}

	/// <summary>
	/// Pairs a stationed mech's CardInfo with its owner's name for one union list row.
	/// </summary>
	public struct UnionRobot
	{
		public CardInfo card;
		public string owner;
	}

	/// <summary>
	/// Collects up to two stationed mechs per member and skips the local player by name. members
	/// stays null until OnGetUnionMemberAck has run; before then none are listed.
	/// </summary>
	public List<UnionRobot> GetAllBarracksRobots(){
		List<UnionRobot> result=new List<UnionRobot>();
		if(GameUnion.Instance!=null&&members!=null){
			for (int i = 0; i < members.Length; i++) {
				GameUnion.MemberInfo meb = members [i];
        // Requires each member's mercenary array to have at least two entries, since both indices
        // are read.
        if(meb.mercenary[0]!=null&&meb.pi.name!=GamePlayer.LocalPlayer.name){
					UnionRobot ur;
					ur.card=meb.mercenary[0].card;
					ur.owner=meb.pi.name;
					result.Add(ur);
        }
				if(meb.mercenary[1]!=null&&meb.pi.name!=GamePlayer.LocalPlayer.name){
					UnionRobot ur;
					ur.card=meb.mercenary[1].card;
					ur.owner=meb.pi.name;
					result.Add(ur);
				}
			}
		}
		return result;
	}
	// 更新联盟机甲列表
	public void UpdateUnionRobotList() {
		DestroyRobotList();
		DestroyUnionRobotList ();
    List<UnionRobot> mlist=new List<UnionRobot>();
    mlist=GetAllBarracksRobots();
    for (int i = 0; i < mlist.Count; i++) {
      UnionRobot robot= mlist[i];
			CallUnionrobot cui=NGUITools.AddChild(father, son2).GetComponent<CallUnionrobot>();
      // Same 120-unit spacing from y=210 as the package list.
      cui.transform.localPosition=new Vector3(0, 210-120*i, 0);
			cui.UnionRobotInfo(robot.card,robot.owner);
			unionrobotObj.Add(cui);
		}
	}

	public void DestroyUnionRobotList() {
		if (unionrobotObj.Count != 0) {
			for(int i=0;i<unionrobotObj.Count;i++){
				CallUnionrobot tr=unionrobotObj[i] as CallUnionrobot;
				UnityEngine.Object.Destroy(tr.gameObject);
			}
			unionrobotObj.Clear();
		}
	}

  /// <summary>
  /// With a card, shows the frame, icon, quality tint and level. With null, hides the frame, clears
  /// the icon, applies QualityColor's default tint and shows level 0.
  /// </summary>
  public void RobotSetShow(int position,GameCard card){
    if (card!=null) {
      kuang[position].gameObject.SetActive(true);
      image[position].mainTexture = ResourceManager.LoadIcon(card.BaseData().icon1);
      QualityColor(position, card);
      showlevel[position].number=card.level();
    }
    else{
      kuang[position].gameObject.SetActive(false);
      image[position].mainTexture = null;
      QualityColor(position, card);
      showlevel[position].number=0;
    }
  }

  /// <summary>
  /// Each star row is expected to hold 10 objects; slot picks the row.
  /// </summary>
  public void SetAllStarHide(int slot)
  {
    // Only the row chosen by slot is touched; the other slots' stars stay as they are.
    for (int i = 0; i < 10; i++)
      {
        if (slot==0) {
          stars1[i].SetActive(false);
        }
        if (slot==1) {
          stars2[i].SetActive(false);
        }
        if (slot==2) {
          stars3[i].SetActive(false);
        }
        if (slot==3) {
          stars4[i].SetActive(false);
        }
        if (slot==4) {
          stars5[i].SetActive(false);
        }
        if (slot==5) {
          stars6[i].SetActive(false);
        }
      }
  }

  /// <summary>
  /// Turns on the one element at star()-1, so a 3-star card lights element 2. Slot 5's stars are
  /// set by OnSet6 instead.
  /// </summary>
  public void Starset(int slot,GameCard cd){
    if (slot==0) {
      stars1[cd.star()-1].SetActive(true);
    }
    if (slot==1) {
      stars2[cd.star()-1].SetActive(true);
    }
    if (slot==2) {
      stars3[cd.star()-1].SetActive(true);
    }
    if (slot==3) {
      stars4[cd.star()-1].SetActive(true);
    }
    if (slot==4) {
      stars5[cd.star()-1].SetActive(true);
    }
  }

  /// <summary>
  /// A card found in BattlerMap shows current over max, so hp 300 of 1200 fills 0.25. A card not in
  /// the map gets full bars, and no card gets empty bars.
  /// </summary>
  public void HpEn(int i,GameCard cd){
    if (cd!=null) {
      if (MapInfo.Info.BattlerMap.ContainsKey(cd.GetID()))
      {
        BattlerInfo info = null;
        // If the stored entry is null, the max values are used, which gives full bars.
        MapInfo.Info.BattlerMap.TryGetValue(cd.GetID(), out info);
        hp[i].fillAmount=(((float)(info!=null?info.hp:cd.maxhp()))/((float)cd.maxhp()));
        en[i].fillAmount=(((float)(info!=null?info.en:cd.maxen()))/((float)cd.maxen()));
      }else{
        hp[i].fillAmount=1;
        en[i].fillAmount=1;
      }
    }else{
      hp[i].fillAmount=0;
      en[i].fillAmount=0;
    }

  }

	/// <summary>
	/// Redraws the package row marks and slots 0 to 4 after rtid changes.
	/// </summary>
	public void RefreshGroup(){
		int count = GamePlayer.LocalPlayer.Package.cards.Count;
		// robotObj must hold one row per package card in the same order, as
		// UpdateRobotListWithNoSelect builds it.
		for (int i = 0; i < count; i++) {
			CallRobot cr=robotObj[i] as CallRobot;
			// Signs showing one of these three sprites keep them. Every other sign is hidden
			// before the team marks are applied again.
			if(cr.groupsign.spriteName!="20联盟_卡片守营中标志"&&
         cr.groupsign.spriteName!="20联盟_卡片贸易中标志"&&
         cr.groupsign.spriteName!="21V作战_已阵亡标志")
				cr.groupsign.gameObject.SetActive(false);
		}
		for (int i = 0; i < count; i++) {
			CallRobot cr=robotObj[i] as CallRobot;
			// Rows whose card sits in slots 0 to 4 get the team sprite, which replaces any sign
			// they showed.
			if(cr.card.GetID()==rtid[0]||cr.card.GetID()==rtid[1]||cr.card.GetID()==rtid[2]||cr.card.GetID()==rtid[3]||cr.card.GetID()==rtid[4]){
				cr.groupsign.gameObject.SetActive(true);
        cr.groupsign.spriteName="06战斗出击标头信息底图";
			}
		}
    // Only slots 0 to 4 are redrawn; slot 5 is handled by OnSet6.
    for (int i = 0; i < 5; i++) {
      GameCard card = ObjectManager.Find<GameCard>(rtid[i]);
      if (card != null) {
        // The star of the slot's previous mech goes before the new one's shows.
        SetAllStarHide(i);
        Starset(i,card);
      } else {
        SetAllStarHide(i);
      }
      RobotSetShow(i,card);
      HpEn(i,card);
    }

  }

  /// <summary>
  /// With a pending card, this clears any of slots 0 to 4 that already hold it, puts it in slot 0
  /// and clears card. A card moved from slot 2 to slot 0 therefore leaves slot 2 empty. Without a
  /// pending card, a filled slot 0 is emptied.
  /// </summary>
  public void OnSet1(GameObject go){
		if (card != null) {
			//从卡组移除相同
      for (int i = 0; i < 5; i++) {
        GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
				if (gc==card) {
          rtid[i]=0;
					rtname[i]="";
				}
			}
      rtid[0] = card.GetID();
      rtname[0] = card.GetName();
			card = null;
		} else {
			// An empty slot with no pending card returns before RefreshGroup, because nothing
			// changed.
			if (rtid [0] != 0) {
        rtid[0]=0;
        rtname[0]="";
      }
			else
				return;
		}
    RefreshGroup();
  }

  /// <summary>
  /// Same as OnSet1, for slot 1.
  /// </summary>
  public void OnSet2(GameObject go){
		if (card != null) {
			//从卡组移除相同
      for (int i = 0; i < 5; i++) {
        GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
				if (gc==card) {
          rtid[i]=0;
					rtname[i]="";
				}
			}
      rtid[1] = card.GetID();
      rtname[1] = card.GetName();
			card = null;
		} else {
			if (rtid [1] != 0) {
        rtid[1]=0;
        rtname[1]="";
      }
			else
				return;
		}
    RefreshGroup();
  }

  /// <summary>
  /// Same as OnSet1, for slot 2.
  /// </summary>
  public void OnSet3(GameObject go){
		if (card != null) {
			//从卡组移除相同
      for (int i = 0; i < 5; i++) {
        GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
				if (gc==card) {
          rtid[i]=0;
					rtname[i]="";
				}
			}
      rtid[2] = card.GetID();
      rtname[2] = card.GetName();
			card = null;
		} else {
			if (rtid [2] != 0) {
        rtid[2]=0;
        rtname[2]="";
      }
			else
				return;
		}
    RefreshGroup();
  }

  /// <summary>
  /// Same as OnSet1, for slot 3.
  /// </summary>
  public void OnSet4(GameObject go){
		if (card != null) {
			//从卡组移除相同
      for (int i = 0; i < 5; i++) {
        GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
				if (gc==card) {
          rtid[i]=0;
					rtname[i]="";
				}
			}
      rtid[3] = card.GetID();
      rtname[3] = card.GetName();
			card = null;
		} else {
			if (rtid [3] != 0) {
        rtid[3]=0;
        rtname[3]="";
      }
			else
				return;
		}
    RefreshGroup();
  }

  /// <summary>
  /// Same as OnSet1, for slot 4.
  /// </summary>
  public void OnSet5(GameObject go){
		if (card != null) {
			//从卡组移除相同
      for (int i = 0; i < 5; i++) {
        GameCard gc = ObjectManager.Find<GameCard>(rtid[i]);
				if (gc==card) {
          rtid[i]=0;
					rtname[i]="";
				}
			}
      rtid[4] = card.GetID();
      rtname[4] = card.GetName();
			card = null;
		} else {
			if (rtid [4] != 0) {
        rtid[4]=0;
        rtname[4]="";
      }
			else
				return;
		}
    RefreshGroup();
  }

  /// <summary>
  /// A filled slot 5 can't be changed or emptied here. Only a pending barracksrobotinfo fills an
  /// empty slot 5.
  /// </summary>
  public void OnSet6(GameObject go){
		if (rtid[5]!=0) {
      return;
    }
    if (barracksrobotinfo!=null) {
      // The slot display is cleared before the new mech is drawn.
      rtid[5]=0;
      SetAllStarHide(5);
      kuang[5].gameObject.SetActive(false);
      image[5].mainTexture = null;
			kuang[5].color=new Vector4(255f, 255f, 255f, 1);
      showlevel[5].number=0;

      rtid[5] = barracksrobotinfo.id;
      rtname[5] = DataSet.GetCard(barracksrobotinfo.baseId).name;
      kuang[5].gameObject.SetActive(true);
      image[5].mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(barracksrobotinfo.baseId).icon1);
      QualityColor2(barracksrobotinfo);
      showlevel[5].number=barracksrobotinfo.level;
      // Same indexing as Starset, so star 4 lights stars6[3].
      stars6[barracksrobotinfo.star-1].SetActive(true);
      // The union mech isn't looked up in BattlerMap, so its bars always show full.
      hp[5].fillAmount=1;
      en[5].fillAmount=1;
      // The pick is used up, so the next fill needs a new one.
      barracksrobotinfo=null;
    }else{
      // rtid[5] is already 0 on this path, so this branch only resets the display.
      rtid[5]=0;
      SetAllStarHide(5);
      kuang[5].gameObject.SetActive(false);
      image[5].mainTexture = null;
			kuang[5].color=new Vector4(255f, 255f, 255f, 1);
      showlevel[5].number=0;
      rtname[5]="";
      hp[5].fillAmount=0;
      en[5].fillAmount=0;
    }
  }

  /// <summary>
  /// Tint comes from the card's base quality through Util.quality_color. A null card gets the fixed
  /// default color.
  /// </summary>
  public void QualityColor(int pos, GameCard card)
	{
		if (card==null) {
			kuang[pos].color=new Vector4(255f, 255f, 255f, 1);
      return;
		}
		int quality = card.BaseData().quality;
		kuang[pos].color = Util.quality_color(quality);
	}

  /// <summary>
  /// Same as QualityColor, but always for slot 5, and it reads quality from the card table by
  /// baseId.
  /// </summary>
  public void QualityColor2(CardInfo info)
	{
		if (info==null)
		{
			kuang[5].color=new Vector4(255f, 255f, 255f, 1);
			return;
		}
		int quality = DataSet.GetCard(info.baseId).quality;
		kuang[5].color = Util.quality_color(quality);
	}

	/// <summary>
	/// Hides the waiting UI and stores the member list for GetAllBarracksRobots. The union list
	/// isn't redrawn here; it appears on the next OnFri.
	/// </summary>
	public void OnGetUnionMemberAck(Msg msg)
	{
		Engine.HideWaitingUI ();
		GameUnion.Msg_s2c_GetMemberListAck ack = msg.BodyToObject<GameUnion.Msg_s2c_GetMemberListAck> ();
		members = ack.members;
	}

	/// <summary>
	/// Clearing Instance lets Open build a new popup next time.
	/// </summary>
	void OnDestroy() {
		Instance = null;
	}

	/// <summary>
	/// If a popup is already open it is returned unchanged, and ids and names are ignored.
	/// </summary>
	static public PopVFightingSetGroup6 Open(long[] ids,string[] names) {
		if(Instance!=null) {
			return Instance;
		}
		// The popup is created from UIList[21] under the UI root.
		Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[21])
			.GetComponent<PopVFightingSetGroup6>();
		// The caller's arrays are used directly, so slot edits change them too. They need at least
		// six entries, because Start and the handlers index up to 5.
		Instance.rtid = ids;
		Instance.rtname = names;

    return Instance;
	}

	/// <summary>
	/// Does nothing when no popup is open.
	/// </summary>
	static public void Close() {
		if(Instance==null) {
			return;
		}
		UnityEngine.Object.Destroy(Instance.gameObject);
		Instance = null;
	}
}
