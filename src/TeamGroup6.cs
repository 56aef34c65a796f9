/*
 * Read-only display of a six-slot team. GroupInfo clears all bars and stars, then draws each slot
 * either from card ids resolved through ObjectManager or from CardInfo records. For each slot, the
 * star element at star-1 is lit, RobotSetShow sets the frame, icon, level and QualityColor tint,
 * and on the id path HpEn fills the bars from MapInfo's BattlerMap.
 */
using UnityEngine;
using LitJson;

public class TeamGroup6 : MonoBehaviour {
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
  /// Length of whichever array GroupInfo last drew from.
  /// </summary>
  public int count;
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {

	}

  /// <summary>
  /// A card in BattlerMap shows current over max, so en 50 of 200 fills 0.25. A card not in the map
  /// gets full bars, and a null card gets empty bars.
  /// </summary>
  public void HpEn(int i,GameCard cd){
    if (cd!=null) {
      if (MapInfo.Info.BattlerMap.ContainsKey(cd.GetID()))
      {
        BattlerInfo info = null;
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
  /// cardIds wins when non-null; infos is used only when cardIds is null. Either array must have at
  /// least 6 entries. The CardInfo path leaves the HP/EN bars empty.
  /// </summary>
  public void GroupInfo(long[] cardIds,CardInfo[] infos) {
    // Bars are reset first because only the id path refills them, through HpEn.
    for (int j = 0; j < 6; j++) {
        hp[j].fillAmount=0;
        en[j].fillAmount=0;
    }
    // Stars are cleared up front because each slot below only turns one on.
    SetAllStarHide();
    if (cardIds != null) {
      count=cardIds.Length;
    // Id 0 means an empty slot. An id that no longer resolves to a GameCard also leaves its stars
    // off.
    if (cardIds[0] != 0) {
      GameCard c0=ObjectManager.Find<GameCard>(cardIds[0]);
      if (c0!=null) {
        stars1[c0.star()-1].SetActive(true);
      }
    }
    if (cardIds[1] != 0) {
      GameCard c1=ObjectManager.Find<GameCard>(cardIds[1]);
      if (c1!=null) {
        stars2[c1.star()-1].SetActive(true);
      }
    }
    if (cardIds[2] != 0) {
      GameCard c2=ObjectManager.Find<GameCard>(cardIds[2]);
      if (c2!=null) {
        stars3[c2.star()-1].SetActive(true);
      }
    }
    if (cardIds[3] != 0) {
      GameCard c3=ObjectManager.Find<GameCard>(cardIds[3]);
      if (c3!=null) {
        stars4[c3.star()-1].SetActive(true);
      }
    }
    if (cardIds[4] != 0) {
      GameCard c4=ObjectManager.Find<GameCard>(cardIds[4]);
      if (c4!=null) {
        stars5[c4.star()-1].SetActive(true);
      }
    }
    if (cardIds[5] != 0) {
      GameCard c5=ObjectManager.Find<GameCard>(cardIds[5]);
      if (c5!=null) {
        stars6[c5.star()-1].SetActive(true);
      }
    }
    // RobotSetShow looks each id up again by itself.
    RobotSetShow(0, cardIds[0], null);
    RobotSetShow(1, cardIds[1], null);
    RobotSetShow(2, cardIds[2], null);
    RobotSetShow(3, cardIds[3], null);
    RobotSetShow(4, cardIds[4], null);
    RobotSetShow(5, cardIds[5], null);
    GameCard c00 = ObjectManager.Find<GameCard>(cardIds[0]);
    HpEn(0,c00);
    GameCard c11 = ObjectManager.Find<GameCard>(cardIds[1]);
    HpEn(1,c11);
    GameCard c22 = ObjectManager.Find<GameCard>(cardIds[2]);
    HpEn(2,c22);
    GameCard c33 = ObjectManager.Find<GameCard>(cardIds[3]);
    HpEn(3,c33);
    GameCard c44 = ObjectManager.Find<GameCard>(cardIds[4]);
    HpEn(4,c44);
    GameCard c55 = ObjectManager.Find<GameCard>(cardIds[5]);
    HpEn(5,c55);
    }
    else if (infos!=null)
    {
      count=infos.Length;
      if (infos[0] != null) {
        stars1[infos[0].star-1].SetActive(true);
      }
      if (infos[1] != null) {
        stars2[infos[1].star-1].SetActive(true);
      }
      if (infos[2] != null) {
        stars3[infos[2].star-1].SetActive(true);
      }
      if (infos[3] != null) {
        stars4[infos[3].star-1].SetActive(true);
      }
      if (infos[4] != null) {
        stars5[infos[4].star-1].SetActive(true);
      }
      if (infos[5] != null) {
        stars6[infos[5].star-1].SetActive(true);
      }
      RobotSetShow(0, 0, infos[0]);
      RobotSetShow(1, 0, infos[1]);
      RobotSetShow(2, 0, infos[2]);
      RobotSetShow(3, 0, infos[3]);
      RobotSetShow(4, 0, infos[4]);
      RobotSetShow(5, 0, infos[5]);
    }
  }

  /// <summary>
  /// Clears star elements 0 to 4 in all six rows.
  /// </summary>
  public void SetAllStarHide()
	{
    for (int i = 0; i < 5; i++) {
          stars1[i].SetActive(false);
          stars2[i].SetActive(false);
          stars3[i].SetActive(false);
          stars4[i].SetActive(false);
          stars5[i].SetActive(false);
          stars6[i].SetActive(false);
    }
	}

  /// <summary>
  /// A nonzero id always shows the frame. The icon, tint and level change only if the id resolves;
  /// otherwise the slot keeps what it last showed.
  /// </summary>
  public void RobotSetShow(int position,long cardId,CardInfo info){
    if (cardId!=0) {
      kuang[position].gameObject.SetActive(true);
      GameCard gcd = ObjectManager.Find<GameCard>(cardId);
      if (gcd!=null) {
        image[position].mainTexture = ResourceManager.LoadIcon(gcd.icon1());
        QualityColor(position, gcd, null);
        showlevel[position].number=gcd.level();
      }
    }else
    if (info!=null) {
      kuang[position].gameObject.SetActive(true);
      image[position].mainTexture = ResourceManager.LoadIcon(DataSet.GetCard(info.baseId).icon1);
      QualityColor(position, null, info);
      showlevel[position].number=info.level;
    }else{
            kuang[position].gameObject.SetActive(false);
            image[position].mainTexture = null;
            QualityColor(position, null, null);
            showlevel[position].number=0;
          }
  }

  // 颜色
  public void QualityColor(int pos, GameCard gcd,CardInfo info)
	{
    // With both null, the frame gets the fixed default color.
    if (gcd == null && info == null)
		{
			kuang[pos].color=new Vector4(255f, 255f, 255f, 1);
			return;
		}
    int quality=0;
    if (gcd != null) {
      quality = gcd.quality();
    }
    // When both are given, the CardInfo's table quality wins because it is assigned last.
    if (info != null) {
      quality = DataSet.GetCard(info.baseId).quality;
    }
		kuang[pos].color = Util.quality_color(quality);
	}
}
