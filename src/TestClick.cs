using UnityEngine;

public class TestClick : MonoBehaviour {

	public UIImageButton btn;

	// Use this for initialization
	void Start () {

		// Clicking opens a dialog with the text "Clicked".
		UIEventListener.Get(btn.gameObject).onClick = OnClickBtn;
	
	}

	void OnClickBtn(GameObject go)
	{
		UIDialog.Open("Clicked");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
