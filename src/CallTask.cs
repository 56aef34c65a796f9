/*
 * Drives one row of the task list. TaskInfo builds the row's reward icons and remembers any
 * robot-card reward. The row's button either sends the player to where an unfinished task is done
 * or asks the server for the reward. GoToTaskPlace maps the task's Goto string to the panels to
 * close and open, showing a dialog instead when a gated feature is not open for the player.
 */
using UnityEngine;
using System.Collections;

public class CallTask : MonoBehaviour {

	public GameObject           father;
    public GameObject           son;
	/// <summary>
	/// Its click is wired in Start, and OnGetAwardBtn decides what happens by taskData.state.
	/// </summary>
	public UIImageButton        GetAwardBtn;
    public UILabel              progress;
    public UILabel              rewardname;
    public UISprite             finishflag;
    public UISprite             notfinishflag;
	public GamePlayer.TaskData  taskData;
    public bool                 newrobotget;            //新加的需求，当领取奖励为一个机器人卡的时候为true
    /// <summary>
    /// robotid and star are filled by TaskInfo and handed to TaskPanel's static fields when the
    /// reward is claimed.
    /// </summary>
    public int                  robotid;
    public int                  star; 

	// Use this for initialization
	void Start () {
        UIEventListener.Get(GetAwardBtn.gameObject).onClick = OnGetAwardBtn;


    }
	
	// Update is called once per frame
	void Update () {
	
	}

    public void GoToTaskPlace(string s)
    {
        // Most cases close the task panels before opening the target. Unknown strings only log and
        // change nothing.
        switch(s)
        {
            case "GotoBuyGold":
                TaskPanel.Close();
                MainTable.Open();
                BuyAttentionPanel.type = 0;
                BuyAttentionPanel.Open();
                return;
            case "GotoBuyDiamond":
                TaskPanel.Close();
                UIFuliPanel.Close();
                MainTable.Open();
                TopUpPanel.Open();
                return;
            case "GotoJJC":
                // open_states is indexed by feature type; false shows the ui_lv_less dialog and
                // returns before any panel is closed.
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_TRIAL])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIJJC.Open();
                return;
            case "GotoUnion":
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_UNION])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIUnion.Open();
                return;
            case "GotoRealTimeJJC":
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_REAL_TIME_JJC])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                MainTable.Open();
                UIPanelGroup.Open();
                return;
            case "GotoActivity":
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_ACTIVITY])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                UICarbon.Open((int)Carbon.CarbonType.PVE_CARBON);
                return;
            case "GotoChouka":
                TaskPanel.Close();
                GainCardPanel.Open();
                UIFuliPanel.Close();
                return;
            case "GotoLevelNormal":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIFighting.Open(0, (int)eFightingType.Normal, 0);
                return;
            case "GotoLevelDifficulty":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIFighting.Open(0, (int)eFightingType.Elite, 0);
                return;
            case "GotoSkillLvUp":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIFactory.Open();
                return;
            case "GotoSuperEvolution":
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_EVOLUTION])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIPanelSuperEvolution.Open();
                return;
            case "GotoFriend":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIFriendsPanel.Open();
                return;
            case "GotoWorldBoss":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIWorldBoss.Open();
                return;
            case "GotoDriver":
                TaskPanel.Close();
                UIFuliPanel.Close();
                UIPilotPanel.Open();
                return;
            case "GotoVFight":
                if (!GamePlayer.LocalPlayer.open_states[(int)eDataType.E_VFIGHT])
                {
                    UIDialog.Open(DataSet.text("ui_lv_less"), null);
                    return;
                }
                TaskPanel.Close();
                UIFuliPanel.Close();
                // Opens the main table and then presses its sixth button to reach the target
                // screen.
                MainTable.Open().OnBtns(MainTable.Instance.btns[5].gameObject);
                return;
            default:
                Debug.Log("无向导");
                return;

        }
    }

	public void OnGetAwardBtn(GameObject go)
	{	
        // State 0 sends the player to the task's Goto place instead of claiming.
        if (taskData.state == 0)
        {
            string s = DataSet.GetTask(taskData.id).Goto;
            GoToTaskPlace(s);
            return;
        }

        // The robot info is copied to TaskPanel and cleared here, so it is handed over only once
        // per claim.
        if (newrobotget)
        {
			TaskPanel.newrobot = true;
            TaskPanel.robotid  = robotid;
            TaskPanel.star     = star;
            newrobotget        = false;

            robotid = 0;
            star    = 0;
        }

		// The waiting UI is shown before the claim with the task id is sent.
		Engine.ShowWaitingUI();

		GamePlayer.Msg_c2s_GetTaskReward msg = new GamePlayer.Msg_c2s_GetTaskReward();
		msg.taskId = taskData.id;
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, msg);
	}
	

	/// <summary>
	/// Parallel lists per reward: type, count, icon, robot id (0 when the reward is not a robot)
	/// and reward id. All must have the same length as types.
	/// </summary>
	public void TaskInfo(ArrayList types, ArrayList values, ArrayList icons, ArrayList cardIds, ArrayList ids)
	{
		// x sums the widths of icons already placed, and each new icon starts 30 units after the
		// previous one, beginning at -180. For example, widths 100 and 80 put three icons at -180,
		// -50 and 60.
		float x = 0;
		int count = types.Count;

		for (int i = 0; i < count; i++) {
			CallReward cr = NGUITools.AddChild(father, son).GetComponent<CallReward>();
			// The position uses x before AwardInfo returns this icon's width, so that width only
			// shifts the next icon.
			cr.transform.localPosition = new Vector3(-180 + x, 0, 0);
            // A nonzero card id marks a robot reward, and its count value is taken as the star. If
            // several rewards are robots, the last one wins.
            if ((int)cardIds[i] != 0)
            {
                newrobotget = true;
                robotid = (int)cardIds[i];
                star    = (int)values[i];
                Debug.Log(robotid);
                Debug.Log(star);
            }
			x = x + cr.AwardInfo((int)types[i],(int)values[i],(string)icons[i],(int)ids[i]) + 30;
		}
	}

}
