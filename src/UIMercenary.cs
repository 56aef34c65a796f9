/*
 * Shows one union mercenary card. Init fills the frame color and quality badge through
 * QualityColor, then the level, icon, name, a single star, the owner name and a fixed cost. It
 * shows the guard and declare-war sprites from the MercenaryInfo flags.
 */
using System;
using UnityEngine;
using static GamePlayer;

public class UIMercenary : MonoBehaviour {
	public UILabel name;
	public UISprite kuang;
	public UITexture image;
	public UILabel fromplayer;
	public UILabel needmoney;
	public GameObject[] stars;
	public UISprite quality;
	public BitmapFont showlevel;

	public UISprite groupsign;
	public UISprite spriteGuard;
	public UISprite spriteDeclareWar;
	public GameObject unionfighthide;

	public GameUnion.MercenaryInfo mc;

	public void Init(GameUnion.MercenaryInfo mc)
	{
		this.mc = mc;
		// All five stars are hidden, then only stars[star - 1] is shown, so star is expected in
		// 1..5; star 3 lights stars[2].
		for (int i = 0; i < 5; i++)
		{
			stars[i].SetActive(false);
		}

		QualityColor(mc.card);

		showlevel.number = mc.card.level;
		image.mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(mc.card.baseId).icon1);
		
		name.text = String.Format("[ff6633]{0}",DataSet.GetCard(mc.card.baseId).name);
		
		stars[mc.card.star - 1].SetActive(true);
		
		// Without an owner, the owner label keeps its previous text.
		if (mc.owner != null)
		{
			fromplayer.text = String.Format("{0}", mc.owner.pi.name);
		}
		needmoney.text = String.Format("{0}", 100000);

		// The union-fight element is hidden while PopUnionFightPanel is open.
		if(PopUnionFightPanel.Instance != null)
		{
			unionfighthide.SetActive(false);
		}
		spriteGuard.gameObject.SetActive(mc.guard);
		spriteDeclareWar.gameObject.SetActive(mc.declare_war);
	}



	public void QualityColor(CardInfo info)
	{
		int qul = DataSet.GetCard(info.baseId).quality;//品质决定框颜色和阶位图片；
		kuang.color = Util.quality_color(qul);
		// Qualities 0 to 7 each pick a badge sprite; any other value leaves the previous sprite
		// name.
		switch (qul)
		{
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
		}
	}
	void Start()
	{
	}

	// Update is called once per frame
	void Update () {
	
	}
}
