/*
 * Shows sweep rewards. Raw item id arrays are tallied into id-to-count maps, and each distinct id
 * becomes an animated icon in one of two rows, beside experience and gold labels. The icons are
 * kept in propsobj so the next call destroys them first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class CallSweepList : MonoBehaviour {

	public GameObject father1;
	public GameObject son1;
	public GameObject father2;
	public GameObject son2;
	public GameObject bubble;
	public UILabel rewardsexp;
	public UILabel rewardsgold;

	private ArrayList propsobj = new ArrayList ();

	void Start () {
	
	}

	void Update () {
	
	}

	public void QuickBattleResultInfo()
	{
	}
	public void QuickBattleResultInfo(int[] items,int[] ext_items, int exp, int gold){
		// Tally repeated ids, so {5,5,7} gives {5:2, 7:1}. A null array leaves the map empty, and
		// its row then shows nothing.
		Dictionary<int, int> idnum1 = new Dictionary<int, int>();
		if (items != null)
		for (int i = 0, imax = items.Length; i < imax; ++i)
		{
			Debug.Log(string.Format("{0}", items[i]));
			if (idnum1.ContainsKey(items[i]))
			{
				idnum1[items[i]]++;
			}
			else
			{
				idnum1.Add(items[i], 1);
			}
		}
		
		Dictionary<int, int> idnum2 = new Dictionary<int, int>();
		if (ext_items != null)
		for (int i = 0, imax = ext_items.Length; i < imax; ++i)
		{
			Debug.Log(string.Format("{0}", ext_items[i]));
			if (idnum2.ContainsKey(ext_items[i]))
			{
				idnum2[ext_items[i]]++;
			}
			else
			{
				idnum2.Add(ext_items[i], 1);
			}
		}

		QuickBattleResultInfo(idnum1 , idnum2 , exp ,gold);
	}
	public void QuickBattleResultInfo(Dictionary<int, int> idnum1 ,Dictionary<int, int> idnum2 , int exp, int gold)
	{
		DestroyObj ();
		rewardsexp.text = string.Format ("X{0}",exp);
		rewardsgold.text = string.Format ("X{0}",gold);
		int i1 = 0;
		
		foreach (KeyValuePair<int, int> item in  idnum1)
		{
			CallProps n = NGUITools.AddChild (father1, son1).GetComponent<CallProps>();
			n.transform.localPosition = new Vector3 (-260 , 0, 0);
			n.transform.localScale = new Vector3 (0, 0, 0);
			// Each icon starts at x=-260 with scale 0 and slides to -260+100*i1, so the third icon
			// lands at -60. The moves start 0.3s apart and the growth starts 0.2s apart.
			iTween.MoveTo(n.gameObject, iTween.Hash("position", new Vector3(-260 + 100 * i1 , 0 , 0),"islocal", true, "time", 0.2f,"delay",i1 * 0.3f));
			iTween.ScaleTo(n.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f),"islocal", true, "time", 0.2f,"delay",i1 * 0.2f));
			n.propsimage.mainTexture = ResourceManager.LoadIcon (DataSet.GetItem (item.Key).icon);
			n.propsnum.text = item.Value.ToString ();
			n.index = item.Key;
			propsobj.Add (n);
			i1++;
		}
		i1 = 0;
		foreach (KeyValuePair<int, int> item in  idnum2)
		{
			CallProps n = NGUITools.AddChild (father2, son2).GetComponent<CallProps>();
			n.transform.localPosition = new Vector3 (-260 , 0, 0);
			n.transform.localScale = new Vector3 (0, 0, 0);
			// The second row waits on the first. With two icons in the first row, the second row's
			// first icon moves after 0.6s and grows after 0.8s.
			iTween.MoveTo(n.gameObject, iTween.Hash("position", new Vector3(-260 + 100 * i1 , 0 , 0),"islocal", true, "time", 0.2f,"delay",idnum1.Count * 0.3 + i1 * 0.3f));
			iTween.ScaleTo(n.gameObject, iTween.Hash("scale", new Vector3(1f,1f,1f),"islocal", true, "time", 0.2f,"delay", idnum1.Count * 0.4 + i1 * 0.2f));
			n.propsimage.mainTexture = ResourceManager.LoadIcon (DataSet.GetItem (item.Key).icon);
			n.propsnum.text = item.Value.ToString ();
			n.index = item.Key;
			propsobj.Add (n);
			i1++;
		}
	}
	
	/// <summary>
	/// Destroys every icon the previous call created and empties the list, so repeated calls do not
	/// stack rows.
	/// </summary>
	public void DestroyObj(){
		if (propsobj.Count != 0) {
			for(int i = 0;i<propsobj.Count;i++){
				CallProps tempObj = propsobj[i] as CallProps;
				Object.Destroy (tempObj.gameObject);
			}
			propsobj.Clear ();
		}
	}
}
