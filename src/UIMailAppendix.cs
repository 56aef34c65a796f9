using UnityEngine;

public class UIMailAppendix : MonoBehaviour {

	public UITexture icon;
	public UILabel labelCount;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Shows the item icon and the count as "x5".
	/// </summary>
	public void Init(int item,int count)
	{
		icon.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(item).icon);
		labelCount.text = "x" + count.ToString();
	}
}
