/*
 * Fills one list entry for a card that can be hired from a union, and keeps that card so a click
 * can hand it to whichever fight-setup panel is open. UnionRobotInfo shows the card's icon, name,
 * level, quality frame, tier badge, star count, owner and hire cost. guyonggold must be set before
 * UnionRobotInfo runs, because its value is copied into the label only then.
 */
using UnityEngine;

public class CallUnionrobot : MonoBehaviour {
    
	public UILabel name;
	public UISprite kuang;
	public UITexture image;
	public UILabel fromplayer;
	public UILabel needmoney;
	public GameObject[] stars;

	public UISprite quality;

	public BitmapFont showlevel;

	public UISprite groupsign;

	public GameObject unionfighthide;



	public CardInfo cinfo;

	public int guyonggold;

	bool same;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Fills the entry for the given card; DataSet.GetCard(info.baseId) is looked up separately for
	/// the icon, the name and, through QualityColor, the quality.
	/// </summary>
	public void UnionRobotInfo(CardInfo info, string ownerName){



		// All stars are hidden first, so an entry that is filled again shows only the new card's
		// star.
		SetAllStarHide();

		this.cinfo = info;

		QualityColor(info);


		this.showlevel.number = info.level;



		this.image.mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(info.baseId).icon1);
		// [ff6633] is an NGUI color tag that tints the card name.
		this.name.text = string.Format("[ff6633]{0}", DataSet.GetCard(info.baseId).name);
		
		// info.star must lie between 1 and the length of stars: a star value of 3 lights stars[2],
		// and 0 would index out of range.
		stars[info.star - 1].SetActive(true);

		this.fromplayer.text = string.Format("{0}", ownerName );


		this.needmoney.text = string.Format("{0}", guyonggold );




		// The union-fight element is hidden only while a union fight panel exists.
		if(PopUnionFightPanel.Instance != null)
		{

			unionfighthide.SetActive(false);

		}



	}
	
	public void SetAllStarHide(){
		
		for(int i=0; i<5; i++){
			stars[i].SetActive(false);
		}

	}

	public void QualityColor(CardInfo info){
		
		int qua = DataSet.GetCard(info.baseId).quality;

		kuang.color = Util.quality_color(qua);
		
		
		// Qualities 0 through 8 each pick one tier badge sprite; any other value leaves the sprite
		// name unchanged, while kuang still takes its color from Util.quality_color.
		switch(qua)
		{   
		case 0:     quality.spriteName = "09说明界面_阶位C";
			break;
		case 1:     quality.spriteName = "09说明界面_阶位B";
			break;
		case 2:     quality.spriteName = "09说明界面_阶位A";
			break;
		case 3:     quality.spriteName = "09说明界面_阶位S";
			break;
		case 4:     quality.spriteName = "09说明界面_阶位SS";
			break;
		case 5:     quality.spriteName = "09说明界面_阶位SSS";
			break;
		case 6:     quality.spriteName = "09说明界面_阶位4S";
			break;
		case 7:     quality.spriteName = "09说明界面_阶位5S";
			break;
		case 8:     quality.spriteName = "09说明界面_阶位max";
			break;
		}



	}

	/// <summary>
	/// Checks both setup panels in turn. While same is true it returns at the first open panel;
	/// otherwise the card goes to every open panel. barracksrobotinfo is assigned before OnSet6 so
	/// that OnSet6 can read it.
	/// </summary>
	void OnClick(){

		if(PopFightPanel.Instance != null)
		{

			if(!same){
				
				PopFightPanel.Instance.barracksrobotinfo = cinfo;
				
				PopFightPanel.Instance.OnSet6(null);

			}
			else{
				return;
			}

		}

		if(PopVFightingSetGroup6.Instance != null)
		{
			
			if(!same){
				
				PopVFightingSetGroup6.Instance.barracksrobotinfo = cinfo;
				
				PopVFightingSetGroup6.Instance.OnSet6(null);

			}
			else{
				return;
			}
			
		}





	}

}
