/*
 * Fills in one gate slot of the chapter map and decides whether it can be entered. GateInfo reads
 * the config row at index-1 of the list for UIFighting's Selectchapter and difficulty and stores
 * its id as lvid. GateState and GainStar then read the player's score at lvid-1 to choose the
 * state sprites, the stars and the list's scroll position. OnClick repeats the same unlock rules
 * before opening the fight panel.
 */
using UnityEngine;

public class NewCallGate : MonoBehaviour {

	public UISprite[] state;
	public UILabel gatename;
	public UILabel chapter;
	public UILabel powerneed;
	public UISprite[] star;
	public GameObject staract;
	public int index;
	/// <summary>
	/// Config id of the gate, used as a one-based position into the player's score and count
	/// arrays.
	/// </summary>
	public int lvid;
	public int lvchapter;
	public GameObject seobj;
	public UILabel fighttimes;

	public GameObject way1;
	public GameObject way2;

	void Start () 
	{
	}

	 
	void Update () {
	}

	public void GateInfo()
	{
		Debug.Log(UIFighting.Instance.Selectchapter);
		Debug.Log(UIFighting.Instance.Selectdifficulty);
		config_level cfg = DataSet.GetDifGatesList(UIFighting.Instance.Selectchapter, UIFighting.Instance.Selectdifficulty)[index - 1] as config_level;
		Debug.Log("章节信息显示");
		chapter.text = string.Format (DataSet.text("ui_z_h_2"), cfg.chapter ,cfg.section);
		gatename.text = cfg.name;
		powerneed.text = string.Format (DataSet.text("ui_tl_1"), cfg.power);
		lvid = cfg.id;
		lvchapter = cfg.chapter;

		GateState (lvid);

		GainStar (lvid);
		fighttimes.gameObject.SetActive(false);
		// Only even ids show a remaining-attempt label: the world maximum minus the player's count
		// at lvid-1.
		if(lvid%2 == 0 )
		{
			fighttimes.gameObject.SetActive(true);
			fighttimes.text = string.Format(DataSet.text("ui_left_count_1"),DataSet.world.instance_elite_max_battle_count-GamePlayer.LocalPlayer.count[lvid-1]);
		}
		if(UIFighting.Instance.jumpgate == lvid && !UIFighting.hidearrow)
		{
			seobj.SetActive(true);
		}
		else
		{
			seobj.SetActive(false);
		}
	}

	/// <summary>
	/// The checks run in order, and later ones override earlier sprite choices. state[0] is shown
	/// for the first gate or the newest gates, and state[1] for a gate whose score is above zero.
	/// </summary>
	private void GateState(int id)//id为第几个关卡
	{
		state[0].gameObject.SetActive(false);
		state[1].gameObject.SetActive(false);

		if(id == 1 && GamePlayer.LocalPlayer.score [id - 1] == 0)
		{
			state[0].gameObject.SetActive(true);
			state[1].gameObject.SetActive(false);
			return;
		}
		if(GamePlayer.LocalPlayer.score [id - 1] == 0)
		{
			state[0].gameObject.SetActive(false);
			state[1].gameObject.SetActive(false);
		}
		//如果是当前打的最新的关卡 或者是最新关卡的下一个关卡（现在除了当前打的最新的还能打再后一个精英）
		if (GamePlayer.LocalPlayer.GetNewLevelID(0) == id || GamePlayer.LocalPlayer.GetNewLevelID(1) == id) 
		{
			state[0].gameObject.SetActive(true);
			state[1].gameObject.SetActive(false);
			// Scrolls the gate list toward this gate. An index below 4 keeps x at 0, otherwise x
			// is -240*(index-3). For example, index 5 gives -480, and any index above 7 is held at
			// -1440.
			if(index<4)
			{
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).target = new Vector3(0,-20,0);
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).enabled = true;
			}
			if(index>=4)
			{
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).target = new Vector3(-240*(index-3),-20,0);
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).enabled = true;
				if(index>7)
				{
					NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).target = new Vector3(-1440,-20,0);
					NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).enabled = true;
				}
			}
		}
		// The gate after the newest one stays hidden until the gate before it (score at id-2) has
		// a score above zero.
		if(id == GamePlayer.LocalPlayer.GetNewLevelID(1) && GamePlayer.LocalPlayer.score[lvid-2]<=0)
		{
			state[0].gameObject.SetActive(false);
			state[1].gameObject.SetActive(false);
		}
		if(id == GamePlayer.LocalPlayer.GetNewLevelID(1) && GamePlayer.LocalPlayer.score[id-2]>0)
		{
			state[0].gameObject.SetActive(true);
			state[1].gameObject.SetActive(false);
		}
		//如果已经通关
		if (GamePlayer.LocalPlayer.score [id - 1] > 0) 
		{
			state[0].gameObject.SetActive(false);
			state[1].gameObject.SetActive(true);
		}
		//当跳关时
		if(UIFighting.Instance.jumpgate == id && index>=4)
		{
			// A jumped-to gate scrolls the list the same way, even when it is neither newest nor
			// cleared.
			NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).target = new Vector3(-240*(index-3),-20,0);
			NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).enabled = true;
			if(index>7)
			{
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).target = new Vector3(-1440,-20,0);
				NGUITools.AddMissingComponent<SpringPanel>(UIFighting.Instance.Gateslist.gameObject).enabled = true;
			}
		}
	}

	/// <summary>
	/// The score value is the star count, so a score of 2 shows star[0] and star[1]. A score of
	/// zero hides staract and every star.
	/// </summary>
	private void GainStar(int id)
	{
		staract.SetActive (false);
		star [0].gameObject.SetActive (false);
		star [1].gameObject.SetActive (false);
		star [2].gameObject.SetActive (false);
		if (GamePlayer.LocalPlayer.score [id - 1] != 0) {
			staract.SetActive(true);
			int starNumber = GamePlayer.LocalPlayer.score[id - 1];
			for(int i=0;i<starNumber;i++)
			{
				star[i].gameObject.SetActive(true);
			}
		} 
	}

	 
	public void OnClick()
	{
		// Chapter open levels are stored per chapter, one-based. A player below that level gets a
		// dialog and nothing opens.
		int openLevel = DataSet.world.level_chapter_open_level [lvchapter - 1];
		if (GamePlayer.LocalPlayer.level < openLevel) {
			UIDialog.Open(DataSet.text("ui_lv_less"),null,null);
			return;
		}

		if (lvid != GamePlayer.LocalPlayer.GetNewLevelID (0) 
			&& lvid != GamePlayer.LocalPlayer.GetNewLevelID (1) 
			&& GamePlayer.LocalPlayer.score [lvid - 1] == 0) {
			//如果点击的关卡未通关，且不是当前打过的最新的关卡或者最新关卡的下一个关卡，就不作响应
			return;
		}
		//如果点击已打过的最近ID关卡的下一个关卡 并且最近ID关卡没通关，就不作响应
		if (lvid == GamePlayer.LocalPlayer.GetNewLevelID (1) && GamePlayer.LocalPlayer.score [lvid - 2] <= 0) {
			return;
		}
		// The config is read again by index so that the selected gate id and map type come from
		// the current chapter and difficulty.
		config_level cfg = DataSet.GetDifGatesList(UIFighting.Instance.Selectchapter, UIFighting.Instance.Selectdifficulty)[index - 1] as config_level;
		UIFighting.Instance.Selectgateid = cfg.id;
		UIFighting.Instance.maptype = cfg.staticMap;
        PopFightPanel.Open();
        PopFightPanel.Instance.lvpower = cfg.power;
	}
}
