/*
 * Rank popup. On Start it wires the close button and spawns ten CallVRank rows under father, 100
 * units apart from y=180, so row 9 sits at -720. Closing only deactivates the panel, and the rows
 * stay in place.
 */
using System;
using System.Collections;
using UnityEngine;

public class PopVRankPanel : MonoBehaviour{

	public GameObject father ;
	public GameObject son ;
	public UIImageButton closebtn;
	public ArrayList vrankObj=new ArrayList();

	// Use this for initialization
	void Start () {
		UIEventListener.Get(closebtn.gameObject).onClick=OnBtnClose;
		CreateVRankList();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnBtnClose(GameObject go) {
		gameObject.SetActive (false);
	}

	public void CreateVRankList() {
		// Rows from an earlier build are destroyed before the new ten are made.
		DestroyObj ();
    for (int i = 0; i < 10; i++) {
      CallVRank br=NGUITools.AddChild(father, son).GetComponent<CallVRank>();
      br.transform.localPosition=new Vector3(0, 180-100*i, 0);
      // VRankInfo takes no argument, so each row fills itself.
      br.VRankInfo();
      vrankObj.Add(br);
    }
	}

  public void DestroyObj() {
    for (int i = 0; i < vrankObj.Count; i++) {
      CallVRank tr=vrankObj[i] as CallVRank;
			UnityEngine.Object.Destroy(tr.gameObject);
    }
  }
}
