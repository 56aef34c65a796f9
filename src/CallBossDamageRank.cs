/*
 * Fills one row of the boss damage ranking. DamageRankInfo writes the player's name and damage,
 * keeps the entry in pdi and picks the rank display from index, so the caller must set index
 * before calling it. Start wires the group-view button, which opens the world boss detail bubble
 * with the stored entry.
 */
using static GameFriendMgr;
using UnityEngine;

public class CallBossDamageRank : MonoBehaviour
{
  public UISprite topthreerank;
  public UILabel rank;
  public UILabel name;
  public UILabel damage;
  public UIImageButton groupviewbtn;
	public GameWorld.PlayerDamageInfo pdi;
  public int index;
	// Use this for initialization
	void Start () {
		UIEventListener.Get(groupviewbtn.gameObject).onClick=OnGroupView;
	}

	// Update is called once per frame
	void Update () {

	}

	public void DamageRankInfo(GameWorld.PlayerDamageInfo p)
	{
		if (p != null) {
			// Damage up to 1,000,000 prints in full. Above that it is divided by 10000 with
			// integer division and formatted through the ui_money_w_1 text, so 2,345,678 is shown
			// as 234.
			string strdamage=p.damage<=1000000?p.damage.ToString():string.Format (DataSet.text ("ui_money_w_1"), p.damage / 10000);
      name.text = string.Format ("{0}", p.player.name);
      damage.text = string.Format ("{0}", strdamage);
    }
    // pdi is stored even when p is null, so a later group-view click then passes null to the
    // bubble.
    pdi=p;
    Debug.Log(index);
    // Indices 0 to 2 each get their own sprite and hide the number label. Index 3 and up show the
    // label with index + 1, so index 3 reads as rank 4. A negative index matches no branch and
    // changes neither.
    if (index==0) {
      topthreerank.transform.gameObject.SetActive(true);
      rank.transform.gameObject.SetActive(false);
      topthreerank.spriteName="16竞技场_第一名";
    }else if (index==1) {
      topthreerank.transform.gameObject.SetActive(true);
      rank.transform.gameObject.SetActive(false);
      topthreerank.spriteName="16竞技场_第二名";
    }else if (index==2) {
      topthreerank.transform.gameObject.SetActive(true);
      rank.transform.gameObject.SetActive(false);
      topthreerank.spriteName="16竞技场_第三名";
    }else if (index>=3) {
      topthreerank.transform.gameObject.SetActive(false);
      rank.transform.gameObject.SetActive(true);
  		rank.text = string.Format (DataSet.text ("ui_rank_1"), index + 1);
    }

  }

  public void OnGroupView(GameObject go){
    UIWorldBoss.Instance.detailbub.gameObject.SetActive(true);
		// The bubble gets null as its first argument and only the stored damage entry.
		UIWorldBoss.Instance.detailbub.BubbleInfo(null, pdi);
  }
}
