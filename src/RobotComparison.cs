/*
 * Side-by-side stat table for a card. Column 0 shows the values passed in as CardValues and column
 * 1 the card's current values, with column-1 numbers that are higher shown in green. Open returns
 * an existing instance if there is one, so ValuesInfo must be called on what Open returns. Start
 * binds the back button and scales obj in after a delay of 0.8 seconds.
 */
using UnityEngine;

public class RobotComparison : MonoBehaviour {
	public static RobotComparison Instance;
	
	public UILabel name;

	public UISprite[] star1;
	public UISprite[] star2;

	public UISprite[] quarity;


	public UILabel[] hp;
	public UILabel[] en;
	public UILabel[] atk;
	public UILabel[] dex;
	public UILabel[] sp;
	public UILabel[] step;
	public UILabel[] def1;
	public UILabel[] def2;
	public UILabel[] eva;
	public UILabel[] spirit;


	
	public UIImageButton backbtn;
	
	public GameObject obj;
	
	// Use this for initialization
	void Start () {
		
		UIEventListener.Get(backbtn.gameObject).onClick = OnBack;

		iTween.ScaleTo(obj ,iTween.Hash("scale" , new Vector3(1f, 1f, 1f) ,"islocal" , true,"time" ,0.5f ,"delay" ,0.8f));	

	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	public void OnBack(GameObject go)
	{
		
		Close();
		
	}

	public void ValuesInfo(CardValues cardvalues, GameCard card)
	{
		UIActorModle.Instance.ShowCardModel(card.baseId);

		name.text = card.GetName();

		// star1 and star2 must hold at least eight entries. With star() of 3, entries 0 to 2 show
		// and 3 to 7 hide.
		for (int i = 0; i < 8; i++) {
			if(i < card.star()){

				star1[i].gameObject.SetActive(true);
				star2[i].gameObject.SetActive(true);
				//星星显示
			}else{
				star1[i].gameObject.SetActive(false);
				star2[i].gameObject.SetActive(false);
			}

		}

		quarity[0].spriteName = Commom.QtyMark(cardvalues.quarity);

		quarity[1].spriteName = Commom.QtyMark(card.quality());
		



		hp[0].text = string.Format("{0}" , cardvalues.hp);

		en[0].text = string.Format("{0}" , cardvalues.en);

		atk[0].text = string.Format("{0}" , cardvalues.atk);

		// These values are divided by 100 before the percent sign: 1250 shows as 12.5%.
		dex[0].text = string.Format("{0}%" , cardvalues.dex/100f);

		sp[0].text = string.Format("{0}%" , cardvalues.sp/100f);

		step[0].text = string.Format("{0}" , cardvalues.step);

		def1[0].text = string.Format("{0}%" , cardvalues.def1/100f);

		def2[0].text = string.Format("{0}%" , cardvalues.def2/100f);

		eva[0].text = string.Format("{0}%" , cardvalues.eva/100f);

		spirit[0].text = string.Format("{0}" , cardvalues.spirit);






		
		// Each column-1 value goes through Comp against its column-0 value, so only gains are
		// highlighted and equal or lower values stay plain.
		hp[1].text = string.Format("{0}" , Comp(cardvalues.hp , card.maxhp() ));

        en[1].text = string.Format("{0}", Comp(cardvalues.en, card.maxen()));

		atk[1].text = string.Format("{0}" , Comp(cardvalues.atk , card.atk()) );

		dex[1].text = string.Format("{0}%" , Comp(cardvalues.dex/100f , card.hit()/100f) );

		sp[1].text = string.Format("{0}%" , Comp(cardvalues.sp/100f , card.critical()/100f) );

		step[1].text = string.Format("{0}" , Comp(cardvalues.step , card.movement() ));

		def1[1].text = string.Format("{0}%" , Comp(cardvalues.def1/100f , card.pdef()/100f) );

		def2[1].text = string.Format("{0}%" , Comp(cardvalues.def2/100f , card.mdef()/100f) );

		eva[1].text = string.Format("{0}%" , Comp(cardvalues.eva /100f , card.eva()/100f) );

		spirit[1].text = string.Format("{0}" , Comp(cardvalues.spirit , card.maxsp() ));







		cardvalues = null;


	}


	/// <summary>
	/// Returns b, prefixed with the NGUI color tag [00ff00] when b exceeds a: Comp(100, 120) gives
	/// "[00ff00]120", and Comp(120, 100) gives "100".
	/// </summary>
	public string Comp(int a, int b){

		string ss = string.Empty;

		if (b > a) {

			ss =  "[00ff00]"+ b;
	

		} else {

			ss = b.ToString();
		}

		return ss;

	}



	/// <summary>
	/// Same rule for the percentage values, which are compared after both are divided by 100.
	/// </summary>
	public string Comp(float a, float b){

		string ss = string.Empty;

		if (b > a) {

			ss =  "[00ff00]"+ b;
			
			
		} else {

			ss = b.ToString();
		}
		
		return ss;

	}

	/// <summary>
	/// Keeps the live instance instead of making a second one, unlike PopPanel.Open, which replaces
	/// it.
	/// </summary>
	public static RobotComparison Open()
	{
		if (Instance != null)
		{
			return Instance;
		}
		
		
		Instance = NGUITools.AddChild(GameObject.Find("UIFactory"), (GameObject)Resources.Load("UIRobotComparison")).GetComponent<RobotComparison>();

		return Instance;
	}
	
	public static void Close()
	{
		if (Instance == null)
		{
			return;
		}
		
		Destroy(Instance.gameObject);
		Instance = null;
	}

}
