/*
 * Represents one reward icon in a row. AwardInfo picks which of three child objects to show by
 * reward type and returns the icon's width for layout. Pressing the icon shows a tip with the name
 * and description of the item or card.
 */
using UnityEngine;

public class CallReward : MonoBehaviour {

	public GameObject[] award;
	public int          ID;

	/// <summary>
	/// Stays -1 until AwardInfo sets the reward type. Type 0 shows no tip on press, 1 reads the
	/// card table and 2 reads the item table.
	/// </summary>
	int ISCard = -1;
	string s;

	// Use this for initialization
	void Start () {

	}

	void OnPress(bool bo)
	{
		Showbubble(bo, ID);
	}

	public void Showbubble(bool b, int id)
	{
		// The tip opens only while pressed with a nonzero type; release, or type 0, closes it.
		if(b && IsCard != 0){
			UIPanelTip.Open();
			if(IsCard == 2){
				s = string.Format("{0}\n\n{1}", DataSet.GetItem(id).name, DataSet.GetItem(id).description);
			}else if(IsCard == 1){
				s = string.Format("{0}\n\n{1}", DataSet.GetCard(id).name, DataSet.GetCard(id).description);
			}

			Vector3 tipShowPos = transform.TransformPoint(new Vector3(0f, 0f, 0f));
			UIPanelTip.Instance.SetTip(b, tipShowPos, s, 0);
		}
		else
			UIPanelTip.Close();
	}

	public int IsCard
	{
		get { return ISCard; }
		set { ISCard = value; }
	}

	public float AwardInfo(int awardtype, int num, string icon, int Id)
	{
		IsCard = awardtype;
		// Type 0 keeps whatever ID was already set, since it has no tip to look up.
		if(awardtype != 0){
			ID     = Id;
		}
		award[0].SetActive(false);
		award[1].SetActive(false);
		award[2].SetActive(false);
		
		// awardtype indexes award directly, so only 0, 1 and 2 are valid; the other two objects
		// are hidden first.
		award[awardtype].SetActive(true);
		if(awardtype == 2){
			award[awardtype].GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(icon);
		}		
		award[awardtype].transform.Find("Label").GetComponent<UILabel>().text = string.Format("X{0}", num);
		// For type 1 the "X{num}" text set above is overwritten with a star-count text built from
		// num.
		if (awardtype == 1)
        {
			award[awardtype].GetComponent<UITexture>().mainTexture = ResourceManager.LoadIcon(icon);
			award[awardtype].transform.Find("Label").GetComponent<UILabel>().text = string.Format(DataSet.text("ui_star_1"), num);
		}
		float x, y;
		Vector2 v = award[awardtype].GetComponent<UISprite>().localSize;
		x = v.x;
		y = award[awardtype].transform.Find("Label").GetComponent<UILabel>().localSize.x;

		// Returns sprite width plus label width, which the caller uses to place the next icon.
		return x + y;
	}
}
