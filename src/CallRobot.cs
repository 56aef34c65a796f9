/*
 * Drives one card tile used in card lists by several panels, checking which panel singleton is
 * open to decide what the tile shows and does. RobotInfo fills the tile from a GameCard and stores
 * it in card, which Start, Signal and OnClick read, so card must be set before those run. Start
 * picks the corner sign sprite for the open panel, and Signal shows that sign when the card is in
 * the player's group. OnClick routes the card to the open panels, either as the selected card or
 * into the first empty team slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CallRobot : MonoBehaviour {

	public UILabel name;
	public UISprite kuang;
	public UITexture image;
	public UILabel hp;
	public UILabel en;
	public UILabel atk;
	public UILabel dex;
	/// <summary>
	/// Indexed by star count minus one; SetAllStarHide walks ten entries, so the array needs at
	/// least ten.
	/// </summary>
	public GameObject[] stars;
	public UISprite quality;
	public int index;
	public BitmapFont showlevel;
	public UISprite firstmark;
	public UISprite newequipmark;
	public UISprite groupsign;
	public GameCard card;
	/// <summary>
	/// When true, OnClick skips the team-slot placement for PopFightPanel and
	/// PopVFightingSetGroup6.
	/// </summary>
	bool same=false;
	/// <summary>
	/// newevolvetips and newequiptips only ever set this to true; RobotInfo clears it before
	/// calling newevolvetips so the mark reflects the current card.
	/// </summary>
	public bool havenewtips=false;
	/// <summary>
	/// Scratch flag for OnClick: true while the clicked card already sits in one of the panel's
	/// first five slots, and each panel block sets it back to false afterwards.
	/// </summary>
	public bool isset=false;

	// Use this for initialization
	void Start () {
		if(TradePanel.Instance!=null && ! this.GetComponent<UIButton>().enabled)
		{
			//处理在交易所界面的战斗中卡牌
			groupsign.gameObject.SetActive(true);
			groupsign.spriteName="20联盟_卡片贸易中标志";
		}
		// Signal runs first so the sign is shown only for group members, and the sprite name is
		// then replaced with the factory's selected-card mark.
		if(UIFactory.Instance!=null)
		{
			Signal();
			groupsign.spriteName="10制作工厂卡牌升级_已选卡标记";
		}
		if(PopFightPanel.Instance!=null)
		{
			Signal();
			// The team is refreshed once if any of six slots is filled; the return also skips the
			// PopVFightingSetGroup6 checks below.
			for (int q = 0; q < 6; q++) {
				if(PopFightPanel.Instance.rtid[q] != 0){
					PopFightPanel.Instance.RefreshGroup();
					return;
				}
			}
		}
		if(PopVFightingSetGroup6.Instance!=null)
		{
			// Cards in BattlerMap with zero hp get the sign that OnClick later compares against to
			// refuse the card.
			if(MapInfo.Info.BattlerMap.ContainsKey(card.GetID())){
				BattlerInfo bi = null;
				MapInfo.Info.BattlerMap.TryGetValue(card.GetID(), out bi);
				if(bi.hp==0)
				{
					groupsign.gameObject.SetActive(true);
					groupsign.spriteName="21V作战_已阵亡标志";
				}
			}
			for (int e = 0; e < 6; e++) {
				if(PopVFightingSetGroup6.Instance.rtid[e] != 0){
					PopVFightingSetGroup6.Instance.RefreshGroup();
					return;
				} 
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Flags the card when it is below five stars and the package holds at least
	/// GetAddStarItemCount of the GetCardSS item, or when CanAdvance reports true; it never clears
	/// the flag.
	/// </summary>
	public void newevolvetips(GameCard c)
	{
		if (c.star()< 5)
		{
			if(GamePlayer.LocalPlayer.Package.ItemNumber(c.GetCardSS())>=c.GetAddStarItemCount()){
				havenewtips=true;
			}
		}
		//可以升阶
		if (c.CanAdvance()){
			havenewtips=true;
		}

	}

	/// <summary>
	/// For each of four parts, compares the fitted equipment level (0 for an empty slot) with every
	/// candidate from CardPartEquipmentsForTips. A candidate above the fitted level but not above
	/// the card level sets the flag: card level 20 with fitted level 10 is flagged by a level 15
	/// candidate, but not by a level 25 one.
	/// </summary>
	public void newequiptips(GameCard c){
		int[] equipLevel =new int[4];
		if(c.GetEquipID(0)!=0)
			equipLevel[0]=DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(0)).arg1).level;
		else
			equipLevel[0]=0;
		if(c.GetEquipID(1)!=0)
			equipLevel[1]=DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(1)).arg1).level;
		else
			equipLevel[1]=0;
		if(c.GetEquipID(2)!=0)
			equipLevel[2]=DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(2)).arg1).level;
		else
			equipLevel[2]=0;
		if(c.GetEquipID(3)!=0)
			equipLevel[3]=DataSet.GetEquip(DataSet.GetItem(c.GetEquipID(3)).arg1).level;
		else
			equipLevel[3]=0;
		for (int t = 0; t < 4; t++) {
			string typestr=RobotEquipPanel.EquipStr(t);
			List<int> eids=PopPanel.CardPartEquipmentsForTips(c,typestr);
			int ecount=eids.Count;
			for (int qe = 0; qe < ecount; qe++) {
				int elevel=DataSet.GetEquip(DataSet.GetItem(eids[qe]).arg1).level;
				if(elevel<=c.level() && elevel>equipLevel[t])
				{
					havenewtips=true;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Hides the sign, then shows it when the card's id appears in the local player's Group,
	/// keeping the PopVFightingSetGroup6 zero-hp sprite if that is already set. Does nothing while
	/// PopSetGroupPanel is open.
	/// </summary>
	public void Signal()
	{
		if (PopSetGroupPanel.Instance != null)
			return;
		groupsign.gameObject.SetActive(false);
		int count = GamePlayer.LocalPlayer.Group.Length;
		for (int i = 0; i < count; i++) {
			foreach(long guid in GamePlayer.LocalPlayer.Group)
			{
				if(card.GetID()==guid)
				{
					groupsign.gameObject.SetActive(true);
					if(groupsign.spriteName != "21V作战_已阵亡标志"){
						groupsign.spriteName="06战斗出击标头信息底图";
					}
				}		
			}
		}
	}

	/// <summary>
	/// Redraws from the stored card, so RobotInfo must have run once first.
	/// </summary>
	public void Frush(){
		RobotInfo (card);
	}

	/// <summary>
	/// Icon, star and frame colour are always drawn. Stats, level and quality letter are drawn only
	/// when neither UIFactory nor UIDiamondSystemPanel is open, and the new-tips mark is evaluated
	/// only when UIFactory is open.
	/// </summary>
	public void RobotInfo(GameCard card) {
		SetAllStarHide ();
		this.card=card;
		image.mainTexture=ResourceManager.LoadIcon(card.BaseData().icon1);
		// star() must be between 1 and the length of stars; star 3 shows stars[2].
		stars[card.star()-1].SetActive(true);
		int quality = card.BaseData().quality;
		kuang.color = Util.quality_color(quality);

		if (UIFactory.Instance == null && UIDiamondSystemPanel.Instance == null) 
		{
			QualityColor(card);
			showlevel.number=card.level();
			name.text = string.Format("[ff6633]{0}",card.GetName());
			hp.text = string.Format("{0}",card.maxhp());
			en.text = string.Format("{0}",card.maxen());
			atk.text = string.Format("{0}",card.atk());
			dex.text = string.Format("{0}",card.mc());
			
		}

		newequipmark.gameObject.SetActive (false);
		if (UIFactory.Instance != null) {
			havenewtips = false;
			
			newevolvetips (card);
			if (havenewtips) {
				newequipmark.gameObject.SetActive (true);
			}
		}

	}

	public void SetAllStarHide()
	{
		for(int i=0;i<10;i++){
			stars[i].SetActive(false);
		}
	}

	public void QualityColor(GameCard card)
	{
		int type = card.BaseData ().quality;
		kuang.color = Util.quality_color(type);
		// Quality values 0 to 8 each map to a letter sprite; any other value leaves the previous
		// sprite in place.
		switch (type) {
		case 0:
			quality.spriteName = "09说明界面_阶位C";
			break;
		case 1:
			quality.spriteName = "09说明界面_阶位B";
			break;
		case 2:
			quality.spriteName = "09说明界面_阶位A";
			break;
		case 3:
			quality.spriteName = "09说明界面_阶位S";
			break;
		case 4:
			quality.spriteName = "09说明界面_阶位SS";
			break;
		case 5:
			quality.spriteName = "09说明界面_阶位SSS";
			break;
		case 6:
			quality.spriteName = "09说明界面_阶位4S";
			break;
		case 7:
			quality.spriteName = "09说明界面_阶位5S";
			break;
		case 8:
			quality.spriteName = "09说明界面_阶位max";
			break;
		}
	}

	/// <summary>
	/// Checks every open panel in turn, so more than one block can run for a single tap.
	/// </summary>
	public void OnClick()
	{
		if(UIFactory.Instance != null)
		{
			// Clicking the card the factory already shows does nothing.
			if(UIFactory.Instance.lastCard==card)
				return;
		}

		if(UIDiamondSystemPanel.Instance!=null)
		{
			UIDiamondSystemPanel.Instance.card=card;
			UIDiamondSystemPanel.Instance.DiamondSystemInfo();
			UIDiamondSystemPanel.Instance.OnseltEquipOneShow();
		}

		if(TradePanel.Instance!=null && ! this.GetComponent<UIButton>().enabled)
		{//处理在交易所界面的战斗中卡牌
			return;
		}

		// Cards carrying the zero-hp sign set in Start are refused with a dialog.
		if(groupsign.spriteName=="21V作战_已阵亡标志")
		{
			UIDialog.Open(DataSet.text("ui_this_c_no_fight"));
			return;
		}

		if(UIFactory.Instance!=null)
		{
			// The first-card mark on robotObj[0] is hidden once any card is picked.
			CallRobot call0=UIFactory.Instance.robotObj[0] as CallRobot;
			call0.firstmark.gameObject.SetActive(false);
			UIFactory.Instance.card=card;

			UIFactory.Instance.currentcardindex=index;
			// The left arrow hides at index 0, and the right arrow hides at the last card of
			// Package.cards unless that is also index 0. With 5 cards, index 4 hides the right
			// arrow.
			if(index != 0)
			{
				UIFactory.Instance.leftbtn.gameObject.SetActive(true);
			}
			else
			{
				UIFactory.Instance.leftbtn.gameObject.SetActive(false);
			}

			if(index != 0 && index==GamePlayer.LocalPlayer.Package.cards.Count-1)
			{
				UIFactory.Instance.rightbtn.gameObject.SetActive(false);
			}
			else
			{
				UIFactory.Instance.rightbtn.gameObject.SetActive(true);
			}

			Commom.updatamarks(card);
			UIFactory.Instance.RobotModel();
			UIFactory.Instance.CardInfo (card);
		}

		if (PopFightPanel.Instance != null && ! same) {
			// If the card is not in any of the five slots, it is handed to the panel and the first
			// empty slot is filled through the matching OnSetN; with slots 0 and 1 taken, OnSet3
			// runs. The panel's card field is cleared afterwards either way.
			for (int i = 0; i < 5; i++) {
				GameCard card1 = ObjectManager.Find<GameCard>(PopFightPanel.Instance.rtid[i]);
				if(card1==card)
				{
					isset=true;
				}
			}
			Debug.Log(isset);

			if(!isset)
			{
				PopFightPanel.Instance.card = card;
				for (int i = 0; i < 5; i++) {
					if(PopFightPanel.Instance.rtid[i] == 0){
						if(i==0){
							PopFightPanel.Instance.OnSet1(null);
						}
						if(i==1){
							PopFightPanel.Instance.OnSet2(null);
						}
						if(i==2){
							PopFightPanel.Instance.OnSet3(null);
						}
						if(i==3){
							PopFightPanel.Instance.OnSet4(null);
						}
						if(i==4){
							PopFightPanel.Instance.OnSet5(null);
						}
						break;
					}
				}
			}
			else
			{
				isset=false;
			}


			if(PopFightPanel.Instance.card!=null)
			{
				PopFightPanel.Instance.card=null;
			}
		}

		// Same slot placement for PopSetGroupPanel, done whatever the value of same.
		if (PopSetGroupPanel.Instance != null) {
			for (int i = 0; i < 5; i++) {
				GameCard card2 = ObjectManager.Find<GameCard>(PopSetGroupPanel.Instance.rtid[i]);
				if(card2==card)
				{
					isset=true;
				}
			}
			if(!isset)
			{
				PopSetGroupPanel.Instance.card = card;
				for (int i = 0; i < 5; i++) {
					if(PopSetGroupPanel.Instance.rtid[i] == 0){
						if(i==0){
							PopSetGroupPanel.Instance.OnSet1(null);
						}
						if(i==1){
							PopSetGroupPanel.Instance.OnSet2(null);
						}
						if(i==2){
							PopSetGroupPanel.Instance.OnSet3(null);
						}
						if(i==3){
							PopSetGroupPanel.Instance.OnSet4(null);
						}
						if(i==4){
							PopSetGroupPanel.Instance.OnSet5(null);
						}
						break;
					}
				}
			}
			else
			{
				isset=false;
			}
			if(PopSetGroupPanel.Instance.card!=null)
			{
				PopSetGroupPanel.Instance.card=null;
			}
		}

		if(UIUnion.Instance!=null)
		{
			UIUnion.Instance.partbarrackspanel.card=card;
		}

		// Same slot placement for PopVFightingSetGroup6.
		if (PopVFightingSetGroup6.Instance != null && ! same) {
			for (int i = 0; i < 5; i++) {
				GameCard card3 = ObjectManager.Find<GameCard>(PopVFightingSetGroup6.Instance.rtid[i]);
				if(card3==card)
				{
					isset=true;
				}
			}
			if(!isset)
			{
				PopVFightingSetGroup6.Instance.card = card;
				for (int i = 0; i < 5; i++) {
					if(PopVFightingSetGroup6.Instance.rtid[i] == 0){
						if(i==0){
							PopVFightingSetGroup6.Instance.OnSet1(null);
						}
						if(i==1){
							PopVFightingSetGroup6.Instance.OnSet2(null);
						}
						if(i==2){
							PopVFightingSetGroup6.Instance.OnSet3(null);
						}
						if(i==3){
							PopVFightingSetGroup6.Instance.OnSet4(null);
						}
						if(i==4){
							PopVFightingSetGroup6.Instance.OnSet5(null);
						}
						break;
					}
				}
			}
			else
			{
				isset=false;
			}
			if(PopVFightingSetGroup6.Instance.card!=null)
			{
				PopVFightingSetGroup6.Instance.card=null;
			}
		}
	}
}
