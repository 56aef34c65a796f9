/*
 * Shows a reward popup: RewardInfo fills in the item icon and the item, gold and vcoin counts, and
 * the confirm button's OnConfirm clears those fields and hides the panel again.
 */
using UnityEngine;

public class PopVFightRewardPanel : MonoBehaviour {

    public UITexture item;
    public UILabel itemnum;
    public UILabel goldnum;
    public UILabel vcoinnum;
    public UIImageButton confirmbtn;

    public GameObject vcoinobj;
	// Use this for initialization
	void Start () {
        UIEventListener.Get(confirmbtn.gameObject).onClick = OnConfirm;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnConfirm(GameObject go)
    {
        item.mainTexture = null;
        itemnum.text = string.Empty;
        goldnum.text = string.Empty;
        vcoinnum.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void RewardInfo(string icon, int itemCount, int gold, int vcoin)
    {
        item.mainTexture = ResourceManager.LoadIcon(icon);
        itemnum.text = string.Format("X{0}", itemCount);
        goldnum.text = string.Format("X{0}", gold);
        vcoinnum.text = string.Format("X{0}", vcoin);
        // The vcoin row is hidden only when vcoin is exactly 0; a negative amount still shows, for
        // example as "X-5".
        vcoinobj.SetActive(!(vcoin == 0));
    }
}
