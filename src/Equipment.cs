/*
 * One equipment icon in the list that PopPanel.CardPartEquipments builds; index holds the item id.
 * A click loads that item into the shared PopPanel and slides the detail dialog and the compound
 * panel into view.
 */
using UnityEngine;

public class Equipment : MonoBehaviour {
	
	public UITexture equipmentimage;

	public UISprite beyondlv;

	public int index;



	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void OnClick()
	{
		PopPanel.Instance.id = index;
		PopPanel.Instance.EquipmentInfo();


		// PopPanel.Instance must exist when this runs.
		iTween.MoveTo(PopPanel.Instance.popdlg, iTween.Hash("position", new Vector3(0.0f, 0.0f, 0.0f), "islocal", true, "time", 0.5f));


		NGUITools.AddMissingComponent<SpringPanel>(PopPanel.Instance.introfpanel.gameObject).target = new Vector3(0f, -30, 0f);
		NGUITools.AddMissingComponent<SpringPanel>(PopPanel.Instance.introfpanel.gameObject).enabled = true;

		PopPanel.Instance.btnequip.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_eq_in");


		PopPanel.Instance.have = 1;
	

		PopPanel.Instance.btnequip.gameObject.SetActive(true);

		// id is set before EquipmentInfo runs because that method reads it. have = 1 makes OnEquip
		// treat the item as one to put on, and the equip button is hidden again when the package
		// holds none of it.
		if(GamePlayer.LocalPlayer.Package.ItemNumber(index) == 0){

			PopPanel.Instance.btnequip.gameObject.SetActive(false);

		}




		// Moves the dialog to x = -200 to leave room for the compound panel, which slides to x =
		// 205.
		iTween.MoveTo( PopPanel.Instance.popdlg.gameObject , iTween.Hash("position", new Vector3(-200.0f,0.0f, 0.0f), "islocal", true));

		PopPanel.Instance.popcompound.gameObject.SetActive(true);

		iTween.MoveTo( PopPanel.Instance.popcompound.gameObject , iTween.Hash("position", new Vector3(205.0f,0.0f, 0.0f), "islocal", true));


		Debug.Log("动画效果");

		PopPanel.Instance.popcompound.EquipmentInfo(index);



	}

}
