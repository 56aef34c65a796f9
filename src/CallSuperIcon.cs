/*
 * Shows one super-mirror entry's icon. On click it loads that entry's ids into the
 * UISuperMirrorPanel singleton, refreshes that panel, and enables its fight button when battles
 * remain.
 */
using UnityEngine;
using static GamePlayer;

public class CallSuperIcon : MonoBehaviour
{

	public UITexture icon;
	public long supercardid;
	public int MirroringID; 
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void SuperIconInfo(string name)
	{
		icon.mainTexture = ResourceManager.LoadIcon(name);
	}

	void OnClick()
	{
		UISuperMirrorPanel.Instance.mirrorid = supercardid;
		UISuperMirrorPanel.Instance.mirrorlevelid = MirroringID;
		UISuperMirrorPanel.Instance.SuperMirrorInfo();	
		// When no battles are left, the fight button's state is left as it was.
		if (LocalPlayer.mirrorSystem.battle_left_count != 0)
		{
			UISuperMirrorPanel.Instance.fightbtn.isEnabled = true;
			UISuperMirrorPanel.Instance.UpSaoDangBtn();
		} 
	}
}
