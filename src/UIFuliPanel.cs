/*
 * Runs a task panel with two tabs, task types 10 and 11, picked by the top-up and cost buttons.
 * Start requests both lists at once. OnTopup and OnCost set ty and request just their own list.
 * OnTaskListAck stores each list it receives, but it rebuilds the rows only for the type that
 * matches ty. It then refreshes the markers that flag a tab holding claimable tasks (state 1).
 * After a successful claim, OnGetTaskRewardAck requests the current list again and refreshes the
 * money. Open and Close keep a single panel in the static Instance.
 */
using UnityEngine;
using System.Collections;
using static GamePlayer;
using System.Collections.Generic;

public class UIFuliPanel : MonoBehaviour {
    public GameObject father;
    public GameObject son;
    public UIImageButton backbtn;
    public UIButton topup;
    public UIButton cost;
    public UILabel gold;
    public UILabel diamond;
    public UILabel acttimeshow;
    public UIButton adddiamond;
    public GameObject[] canbemark;
    public UILabel description;
    /// <summary>
    /// Set by Open and cleared by both Close and OnDestroy, so it never keeps pointing at a
    /// destroyed panel.
    /// </summary>
    public static UIFuliPanel Instance = null;

    /// <summary>
    /// Slot 0 holds the last type-10 list and slot 1 the type-11 list; each stays null until its
    /// first ack arrives, which markact checks for.
    /// </summary>
    public List<TaskData>[] tasklist = new List<TaskData>[2];
    /// <summary>
    /// Rows spawned by CreateTaskList; DeleteObj destroys them before every rebuild, so no rows are
    /// left over from the other tab.
    /// </summary>
    List<CallTask> TaskObj = new List<CallTask>();
    /// <summary>
    /// The tab on screen; an ack for the other type still updates tasklist and the markers but
    /// draws nothing.
    /// </summary>
    int ty = 10;//type[10,11]
    /// <summary>
    /// Reused buffer for the list being drawn; it is cleared at the start of every ack.
    /// </summary>
    List<TaskData> lstack = new List<TaskData>();
	// Use this for initialization
	void Start () {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(topup.gameObject).onClick = OnTopup;
        UIEventListener.Get(cost.gameObject).onClick = OnCost;
        // Money is shown before any list arrives; both requests go out together so both tab
        // markers get set, and each ack calls HideWaitingUI.
        FuliInfo();
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg_list = new Msg_c2s_GetTaskList();
        msg_list.show_type = 10;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_TASK_LIST, msg_list);
        msg_list = new Msg_c2s_GetTaskList();
        msg_list.show_type = 11;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_TASK_LIST, msg_list);
        description.text = DataSet.text("ui_topuptips");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnBack(GameObject go)
    {
        // Close destroys this panel through the static Instance before the main table opens.
        Close();
        MainTable.Open();
    }

    public void OnTopup(GameObject go)
    {
        description.text = DataSet.text("ui_topuptips");
        // ty must be set before the request goes out so the matching type-10 ack is the one that
        // redraws; OnCost does the same for type 11.
        ty = 10;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg_list = new Msg_c2s_GetTaskList();
        msg_list.show_type = 10;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_TASK_LIST,msg_list);
    }

    public void OnCost(GameObject go)
    {
        description.text = DataSet.text("ui_costtips");
        ty = 11;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg_list = new Msg_c2s_GetTaskList();
        msg_list.show_type = 11;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_TASK_LIST,msg_list);
    }

    public void DeleteObj()
    {
        // With no rows this does nothing; otherwise it destroys every row's GameObject and empties
        // the list.
        if (TaskObj.Count != 0)
        {
            for (int i = 0; i < TaskObj.Count; i++)
            {
                CallTask task = TaskObj[i];
                Destroy(task.gameObject);
            }
            TaskObj.Clear();
        }
    }

    public void CreateTaskList(List<TaskData> lst)
    {
        DeleteObj();
        ArrayList types = new ArrayList();
        ArrayList values = new ArrayList();
        ArrayList icons = new ArrayList();
        ArrayList cardIds = new ArrayList();
        ArrayList ids = new ArrayList();
        // Springs the scroll panel to local position (100,-20,0) on each rebuild, so a new list
        // opens at that scroll position and not where the old one was left.
        NGUITools.AddMissingComponent<SpringPanel>(father).target = new Vector3(100,-20,0);
        NGUITools.AddMissingComponent<SpringPanel>(father).enabled = true;
        for (int i = 0, j = lst.Count ; i < j ; i ++)
        {
            types.Clear();
            values.Clear();
            icons.Clear();
            cardIds.Clear();
            ids.Clear();
            
            
            CallTask task = NGUITools.AddChild(father, son).GetComponent<CallTask>();
            // Rows run 120 units apart downward from y=50: row 0 sits at 50, row 2 at -70.
            task.transform.localPosition = new Vector3(0, 50 - 120*i, 0);
            task.rewardname.text = DataSet.GetTask(lst[i].id).name;
            task.progress.text = lst[i].progress;
            task.taskData = lst[i];
            // State 0 is unfinished: the button gets the go-to label, or is disabled with the
            // not-finished label when the task has no Goto target. State 1 is claimable and gets
            // the get label. Any other state leaves the prefab's flags and button as they are.
            if (lst[i].state == 0)
            {
                task.finishflag.gameObject.SetActive(false);
                task.notfinishflag.gameObject.SetActive(true);
                task.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_goto");
                if (string.IsNullOrEmpty(DataSet.GetTask(lst[i].id).Goto))
                {
                    task.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_no_finish");
                    task.GetAwardBtn.isEnabled = false;
                }
            }
            if (lst[i].state == 1)
            {
                task.finishflag.gameObject.SetActive(true);
                task.notfinishflag.gameObject.SetActive(false);
                task.GetAwardBtn.isEnabled = true;
                task.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_get");
            }

            TaskObj.Add(task);

            int temp_exp = DataSet.GetTask(lst[i].id).exp;
            // An item id of 0 marks an empty slot, and its icon becomes the string "null", the
            // same value the exp entry uses.
            string temp_icon1 = DataSet.GetTask(lst[i].id).item1 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item1).icon : "null";
            string temp_icon2 = DataSet.GetTask(lst[i].id).item2 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item2).icon : "null";
            string temp_icon3 = DataSet.GetTask(lst[i].id).item3 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item3).icon : "null";
            string temp_icon4 = DataSet.GetTask(lst[i].id).item4 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item4).icon : "null";
            int temp_num1 = DataSet.GetTask(lst[i].id).num1;
            int temp_num2 = DataSet.GetTask(lst[i].id).num2;
            int temp_num3 = DataSet.GetTask(lst[i].id).num3;
            int temp_num4 = DataSet.GetTask(lst[i].id).num4;
            int temp_cardId = DataSet.GetTask(lst[i].id).cardId;
            string temp_cardicon1 = temp_cardId != 0 ? DataSet.GetCard(temp_cardId).icon1 : "null";
            int temp_cardstar = DataSet.GetTask(lst[i].id).cardStar;

            // The five lists run side by side, one entry per reward. types is the kind: 0 is exp,
            // 2 is an item, 1 is a card. values is the amount, or the star level for a card; ids is
            // the item or card id. The order is exp, items 1 to 4, then the card.
            if (temp_exp != 0)
            {
                types.Add(0);
                values.Add(temp_exp);
                icons.Add("null");
                cardIds.Add(0);
                ids.Add(0);
            }
            if (temp_num1 != 0)
            {
                types.Add(2);
                values.Add(temp_num1);
                icons.Add(temp_icon1);
                cardIds.Add(0);
                ids.Add(DataSet.GetTask(lst[i].id).item1);
            }
            if (temp_num2 != 0)
            {
                types.Add(2);
                values.Add(temp_num2);
                icons.Add(temp_icon2);
                cardIds.Add(0);
                ids.Add(DataSet.GetTask(lst[i].id).item2);
            }
            if (temp_num3 != 0)
            {
                types.Add(2);
                values.Add(temp_num3);
                icons.Add(temp_icon3);
                cardIds.Add(0);
                ids.Add(DataSet.GetTask(lst[i].id).item3);
            }
            if (temp_num4 != 0)
            {
                types.Add(2);
                values.Add(temp_num4);
                icons.Add(temp_icon4);
                cardIds.Add(0);
                ids.Add(DataSet.GetTask(lst[i].id).item4);
            }
            if (temp_cardId != 0)
            {
                types.Add(1);
                values.Add(temp_cardstar);
                icons.Add(temp_cardicon1);
                cardIds.Add(temp_cardId);
                ids.Add(temp_cardId);
            }
            // A task with no rewards still calls TaskInfo, with five empty lists.
            task.TaskInfo(types, values, icons, cardIds, ids);
        }
    }

    public void FuliInfo()
    {
        // Above 1,000,000 the gold goes through the ui_money_w_1 format divided by 10000, so
        // 2,500,000 is passed as 250.
        gold.text = LocalPlayer.gold <= 1000000 ? LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"),LocalPlayer.gold /10000);
        diamond.text = LocalPlayer.diamond.ToString();
    }

    public void OnTaskListAck(Msg msg)
    {
        Engine.HideWaitingUI();
        lstack.Clear();
        Msg_s2c_GetTaskListAck tsk = msg.BodyToObject<Msg_s2c_GetTaskListAck>();
        // Only the type that arrived is copied into lstack, so when it matches ty, lstack holds
        // exactly the list to draw.
        if (tsk.show_type == 10)
        {
            tasklist[0] = new List<TaskData>(tsk.task);
            lstack.AddRange(tasklist[0]);
        }

        if (tsk.show_type == 11)
        {
            tasklist[1] = new List<TaskData>(tsk.task);
            lstack.AddRange(tasklist[1]);
        }

        if (tsk.show_type == ty)
        {
            CreateTaskList(lstack);
            // [00ff00] is an NGUI colour tag that turns the server's time text green.
            acttimeshow.text = string.Format("[00ff00]{0}",tsk.time);
        }
        // Runs on every ack, so a tab's marker stays current even while that tab is not drawn.
        markact();
    }

    /// <summary>
    /// Turns on canbemark[i] when tasklist[i] has any task in state 1, so canbemark needs at least
    /// two entries. The loop stops at the first list not yet received, and markers after that list
    /// keep their old state.
    /// </summary>
    public void markact()
    {
        for (int i = 0; i < tasklist.Length; i ++)
        {
            canbemark[i].SetActive(false);
            List<TaskData> lst = tasklist[i];
            if (lst == null)
                return;
            for (int j = 0; j < lst.Count; j++)
            {
                if (lst[j].state == 1)
                {
                    canbemark[i].SetActive(true);
                }
            }
        }
    }

    public void OnGetTaskRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_GetTaskRewardAck tskreward = msg.BodyToObject<Msg_s2c_GetTaskRewardAck>();
        // Only result 1 counts as success; any other result just hides the waiting UI. On success
        // the current tab is requested again, so the claimed task shows its new state once that
        // ack arrives.
        if (tskreward.result == 1)
        {
            Msg_c2s_GetTaskList msg_list = new Msg_c2s_GetTaskList();
            msg_list.show_type = ty;
            Client.Instance.SendMessage(LocalPlayer.GetID(), (int)Msg.Message.MSG_GET_TASK_LIST, msg_list);
            FuliInfo();

            // TaskPanel's static fields carry a robot reward. They are reset after the popup is
            // filled so a later reward ack doesn't show it again. The soul stone count is passed
            // on only when it is nonzero.
            if (TaskPanel.newrobot == true)
            {
                PopGetRobotPanel2.Open();

                if (tskreward.get_soul_stone_count != 0)
                {
                    PopGetRobotPanel2.Instance.ishave = true;
                    PopGetRobotPanel2.Instance.state2num = tskreward.get_soul_stone_count;
                }
                PopGetRobotPanel2.Instance.NewRobotInfo(TaskPanel.robotid, TaskPanel.star);
                TaskPanel.newrobot = false;
                TaskPanel.robotid = 0;
                TaskPanel.star = 0;
            }
            markact();
        }
    }

    /// <summary>
    /// Comparison for List.Sort that puts higher states first; with states 0 and 1, claimable tasks
    /// come before unfinished ones.
    /// </summary>
    public int StateSort(TaskData a, TaskData b)
    {
        if (a.state < b.state)
        {
            return 1;
        }
        else if (a.state > b.state)
        {
            return -1;
        }
        else if (a.state == b.state)
        {
            return 0;
        }
        return 0;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    /// <summary>
    /// Returns the open panel if there is one. Otherwise it instantiates the UIFuliPanel prefab
    /// from Resources under the UI root, and that panel's Start then sends the list requests.
    /// </summary>
    public static UIFuliPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIFuliPanel") as GameObject).GetComponent<UIFuliPanel>();
        return Instance;
    }

    public static void Close()
    {
        // Calling Close with no panel open does nothing.
        if (Instance == null)
        {
            return;
        }
        GameObject.Destroy(Instance.gameObject);
        Instance = null;
    }
}
