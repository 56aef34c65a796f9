/*
 * Lets the player pick a bless level from 1 to 10 with a slider and send it to the server. Each
 * frame BlessInfo turns the slider position into a level, shows that level's diamond cost, player
 * count, bonus and drop rate, and stores the level in blessgrade, which OnConfirm sends. OnBack
 * hides the panel and puts the slider back to its start.
 */
using UnityEngine;
using static GamePlayer;

public class PopBlessPanel : MonoBehaviour 
{
	public UIImageButton backbtn;
	public UIImageButton confirmbtn;

	public UISlider bar;

	public UILabel costshow;
	public UILabel blesscount;
	public UILabel blessbuff;
	public UILabel droprate;
	public int blessgrade;
	// Use this for initialization
	void Start () 
	{
		UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
		UIEventListener.Get(confirmbtn.gameObject).onClick = OnConfirm;
	}

	// Update is called once per frame
	void Update () 
	{
		BlessInfo (); 
	}

	public void OnBack(GameObject go)
	{
		gameObject.SetActive (false);
		Reset ();
	}

	public void OnConfirm(GameObject go)
	{
		gameObject.SetActive (false);
		if (LocalPlayer.mirrorSystem != null)
		{
			Engine.ShowWaitingUI();
			GameMirrorSystem.Msg_c2s_SetBlessLevel msg = new GameMirrorSystem.Msg_c2s_SetBlessLevel();
			msg.level = blessgrade;
			Client.Instance.SendMessage(LocalPlayer.mirrorSystem.GetID(), (int)GameMirrorSystem.MsgType.eMT_c2s_SetBlessLevel, msg);
		} 
		else 
		{
			UIDialog.Open("GamePlayer.LocalPlayer.mirrorSystem not exist",null, null);
		}
	}

	void Reset()
	{
		bar.value = 0;
		// With the slider at 0 this shows (0 * 9 + 1) * 10 = 10 players, and the next line shows
		// 7.
		blesscount.text = string.Format (DataSet.text("ui_can_get_bless_count_1"), (bar.value * 90f / 10f + 1) * 10);
		blessbuff.text = string.Format (DataSet.text("ui_can_get_bless_value_1"), (bar.value * 90f / 10f + 1) * 7);
	}

	public void BlessInfo()
	{
		// The slider's 0..1 range maps to levels 1..10: a value of 0.5 gives 45 / 10 + 1 = 5.5,
		// which is truncated to level 5, and a value of 1 gives level 10.
		costshow.text = string.Format ("{0}", DataSet.GetMirrorBless ((int)(bar.value * 90f / 10 + 1)).diamond);
		blesscount.text = string.Format(DataSet.text("ui_can_get_bless_count_1"), DataSet.GetMirrorBless ((int)(bar.value * 90f / 10 + 1)).bless_player_count);
		// Bonus and drop rate are stored as fractions and shown as percentages, so 0.05 is shown
		// as 5.
		blessbuff.text = string.Format(DataSet.text("ui_can_get_bless_value_1"), 100f * DataSet.GetMirrorBless ((int)(bar.value * 90f) / 10 + 1).bonuses);
		droprate.text = string.Format(DataSet.text("ui_drop_rate_1"), 100f * DataSet.GetMirrorBless ((int)(bar.value * 90f) / 10 + 1).drop_rate);
		if (blessgrade != (bar.value * 90f / 10 + 1)) 
		{
			blessgrade = (int)(bar.value * 90f) / 10 + 1;
			costshow.text = string.Format ("{0}", DataSet.GetMirrorBless ((int)(bar.value * 90f / 10 + 1)).diamond);
		}
	}
}
