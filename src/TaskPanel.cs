/*
 * Task screen with five tabs, show types 0 to 4, whose lists come from the server. Start asks for
 * all five so that each tab's marker can be set, and each tab button asks again for its own type
 * and makes it the shown tab. OnTaskListAck stores each reply in tasklist by show type, updates
 * the markers, and rebuilds the rows through CreatList for the shown tab; Update rebuilds them
 * once more on the next frame. Claiming a reward ends in OnGetTaskRewardAck, which asks again for
 * the shown tab and refreshes the money labels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using static GamePlayer;

public class TaskPanel : MonoBehaviour
{
    public GameObject father;
    public GameObject son;
    public UIButton dailytaskbtn;
    public UIButton leveltaskbtn;
    public UIButton Gatetaskbtn;
    public UIButton topuptaskbtn;
    public UIButton viptaskbtn;
    public UIImageButton backbtn;
    public UILabel gold;
    public UILabel diamond;
    public UIButton addgold;
    public UIButton adddiamond;
    /// <summary>
    /// Show type of the tab on screen; replies for other types are stored but not drawn.
    /// </summary>
    int ty = 0;
    /// <summary>
    /// One list per show type, null until that type's reply arrives, indexed by the reply's
    /// show_type.
    /// </summary>
    public List<TaskData>[] tasklist = new List<TaskData>[5];
    public bool regettask = false;
    /// <summary>
    /// Rows built by the last CreatList call; they are destroyed before the next build.
    /// </summary>
    public List<CallTask> TaskObj = new List<CallTask>();

    /// <summary>
    /// One marker per tab, lit when that tab holds a claimable task (state 1).
    /// </summary>
    public GameObject[] canbemark;

    List<TaskData> lstack = new List<TaskData>();


    void Start()
    {
        // The waiting overlay is hidden by whichever of the five list replies arrives first, not
        // by the last one.
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 0;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
        msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 1;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
        msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 2;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
        msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 3;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
        msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 4;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
        UIEventListener.Get(dailytaskbtn.gameObject).onClick = OnDaily;
        UIEventListener.Get(leveltaskbtn.gameObject).onClick = OnLevel;
        UIEventListener.Get(Gatetaskbtn.gameObject).onClick = OnGate;
        UIEventListener.Get(topuptaskbtn.gameObject).onClick = OnTopup;
        UIEventListener.Get(viptaskbtn.gameObject).onClick = OnVip;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(addgold.gameObject).onClick = Onaddgold;
        UIEventListener.Get(adddiamond.gameObject).onClick = Onadddiamond;
        string goldtitle;
        // Gold up to 1,000,000 is shown in full; above that it is divided by 10000 and placed in
        // the ui_money_w_1 format.
        if (LocalPlayer.gold <= 1000000)
        {
            goldtitle = LocalPlayer.gold.ToString();
        }
        else
        {
            goldtitle = string.Format(DataSet.text("ui_money_w_1"), LocalPlayer.gold / 10000);
        }
        gold.text = goldtitle;
        diamond.text = LocalPlayer.diamond.ToString();
    }

    void Update()
    {
        // The flag is set by OnTaskListAck; the shown tab's list, once it has come, is rebuilt here
        // on the next frame, and any pending level-up popup is shown only after a task list has
        // arrived.
        if (regettask)
        {
            regettask = false;
            if (tasklist[ty] != null)
            {
                CreatList(tasklist[ty]);
            }
            if (LocalPlayer.last_level != 0)
            {
                LevelupControl.Open();
                LevelupControl.Instance.levelupinfo(LocalPlayer.last_level);
                LocalPlayer.last_level = 0;
            }
        }
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void UpdateMoney()
    {
        string goldtitle;
        if (LocalPlayer.gold <= 1000000)
        {
            goldtitle = LocalPlayer.gold.ToString();
        }
        else
        {
            goldtitle = string.Format(DataSet.text("ui_money_w_1"), LocalPlayer.gold / 10000);
        }
        // Compared before the labels are overwritten below, so only an amount that changed shakes
        // its label.
        if (gold.text != goldtitle)
        {
            iTween.ShakeScale(gold.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        if (diamond.text != LocalPlayer.diamond.ToString())
        {
            iTween.ShakeScale(diamond.gameObject, iTween.Hash("amount", new Vector3(1.2f, 1.2f, 0), "islocal", true, "time", 0.3f, "delay", 0.1f));
        }
        gold.text = goldtitle;
        diamond.text = LocalPlayer.diamond.ToString();

    }


    public void Onaddgold(GameObject go)
    {
        BuyAttentionPanel.type = 0;
        BuyAttentionPanel.Open();
    }

    public void Onadddiamond(GameObject go)
    {
        Close();
        TopUpPanel.Open();
    }

    /// <summary>
    /// Read by OnGetTaskRewardAck, which shows the robot popup with robotid and star when newrobot
    /// is true and then resets all three.
    /// </summary>
    public static bool newrobot = false;
    public static int robotid = 0;
	public static int star = 0;

    /// <summary>
    /// Hides each tab's marker, then lights it if any task in that tab has state 1. The loop stops
    /// at the first tab whose list is still null, after hiding that tab's marker, so the markers of
    /// later tabs keep their previous state.
    /// </summary>
    public void markact()
    {
        for (int i = 0; i < tasklist.Length; i++)
        {
            canbemark[i].SetActive(false);
            var task = tasklist[i];
            if (task == null)
            {
                return;
            }
            for (int j = 0; j < task.Count; ++j)
            {

                if (task[j].state == 1)
                {
                    canbemark[i].SetActive(true);
                }
            }
        }


    }

    public void OnDaily(GameObject go)
    {
        // Makes show type 0 the shown tab; its rows are drawn when the reply reaches
        // OnTaskListAck, not here.
        ty = 0;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 0;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
    }

    public void OnLevel(GameObject go)
    {
        ty = 1;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 1;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
    }

    public void OnGate(GameObject go)
    {
        ty = 2;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 2;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
    }

    public void OnTopup(GameObject go)
    {
        ty = 3;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 3;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
    }

    public void OnVip(GameObject go)
    {
        ty = 4;
        Engine.ShowWaitingUI();
        Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
        msg1.show_type = 4;
        Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
    }

    /// <summary>
    /// Orders tasks by state, highest first, so claimable tasks (state 1) come before unfinished
    /// ones (state 0). Equal states compare as 0, and List.Sort does not keep their original order.
    /// </summary>
    public int StateSort(TaskData a, TaskData b)
    {
        if (a.state < b.state)
            return 1;
        if (a.state > b.state)
            return -1;
        if (a.state == b.state)
            return 0;
        return 0;
    }


    /// <summary>
    /// Replaces the rows under father with one CallTask per entry of lst. It sets each row's name,
    /// progress and button by state, then passes the task's rewards as five parallel lists: type (0
    /// experience, 2 item, 1 card), amount or card star, icon name, card id and item id.
    /// </summary>
    public void CreatList(List<TaskData> lst)
    {
        //先清创建列表
        if (TaskObj.Count != 0)
        {
            for (int j = 0; j < TaskObj.Count; j++)
            {
                CallTask cache = TaskObj[j];
                Destroy(cache.gameObject);
            }
            TaskObj.Clear();
        }

        ArrayList typelist = new ArrayList();
        ArrayList valuelist = new ArrayList();
        ArrayList iconlist = new ArrayList();
        ArrayList cartid = new ArrayList();
        ArrayList itemid = new ArrayList();
        // Springs the row container back to (100, -20, 0), so each rebuilt list starts from the
        // same scroll position.
        NGUITools.AddMissingComponent<SpringPanel>(father).target = new Vector3(100, -20, 0);
        NGUITools.AddMissingComponent<SpringPanel>(father).enabled = true;
        int count = lst.Count;
        for (int i = 0; i < count; i++)
        {
            typelist.Clear();
            valuelist.Clear();
            iconlist.Clear();
            cartid.Clear();
            itemid.Clear();
            CallTask row = NGUITools.AddChild(father, son).GetComponent<CallTask>();
            // Rows are 120 units apart, going down from y = 170: the third row (i = 2) sits at 170
            // - 240 = -70.
            row.transform.localPosition = new Vector3(0f, 170 - (120 * i), 0f);
            row.rewardname.text = DataSet.GetTask(lst[i].id).name;
            row.progress.text = lst[i].progress;
            row.taskData = lst[i];
            // State 0 is unfinished: the button reads go-to, or is disabled with the not-finished
            // text when the task has no Goto target. State 1 below is claimable.
            if (lst[i].state == 0)
            {
                row.finishflag.gameObject.SetActive(false);
                row.notfinishflag.gameObject.SetActive(true);
                row.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_goto");
                if (string.IsNullOrEmpty(DataSet.GetTask(lst[i].id).Goto))
                {
                    row.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_no_finish");
                    row.GetAwardBtn.isEnabled = false;
                }
            }
            if (lst[i].state == 1)
            {
                row.finishflag.gameObject.SetActive(true);
                row.notfinishflag.gameObject.SetActive(false);
                row.GetAwardBtn.isEnabled = true;
                row.GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_get");
            }


            TaskObj.Add(row);

            int r1 = 0;
            int r2 = 0;
            int r3 = 0;
            int r4 = 0;
            r1 = DataSet.GetTask(lst[i].id).exp;
            // The string "null" marks an empty slot's icon; num1..num4 are the amounts of
            // item1..item4.
            string icon1 = DataSet.GetTask(lst[i].id).item1 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item1).icon : "null";
            string icon2 = DataSet.GetTask(lst[i].id).item2 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item2).icon : "null";
            string icon3 = DataSet.GetTask(lst[i].id).item3 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item3).icon : "null";
            string icon4 = DataSet.GetTask(lst[i].id).item4 != 0 ? DataSet.GetItem(DataSet.GetTask(lst[i].id).item4).icon : "null";
            r2 = DataSet.GetTask(lst[i].id).num1;
            r3 = DataSet.GetTask(lst[i].id).num2;
            r4 = DataSet.GetTask(lst[i].id).num3;
            int r5 = DataSet.GetTask(lst[i].id).num4;
            int cardid = DataSet.GetTask(lst[i].id).cardId;
			string caticon = cardid != 0 ? DataSet.GetCard (cardid).icon1 : "null";
            int star1 = DataSet.GetTask(lst[i].id).cardStar;

            // Rewards are added in a fixed order, experience, then items 1 to 4, then the card,
            // and only those with a nonzero amount or card id are added. A task with 50 experience
            // and 2 of item1 gives two entries, of types 0 and 2.
            if (r1 != 0)
            {
                typelist.Add(0);
                valuelist.Add(r1);
                iconlist.Add("null");
                cartid.Add(0);
                itemid.Add(0);
            }

            if (r2 != 0)
            {
                typelist.Add(2);
                valuelist.Add(r2);
                iconlist.Add(icon1);
                cartid.Add(0);
                itemid.Add(DataSet.GetTask(lst[i].id).item1);
            }
            if (r3 != 0)
            {
                typelist.Add(2);
                valuelist.Add(r3);
                iconlist.Add(icon2);
                cartid.Add(0);
                itemid.Add(DataSet.GetTask(lst[i].id).item2);
            }
            if (r4 != 0)
            {
                typelist.Add(2);
                valuelist.Add(r4);
                iconlist.Add(icon3);
                cartid.Add(0);
                itemid.Add(DataSet.GetTask(lst[i].id).item3);
            }

            if (r5 != 0)
            {
                typelist.Add(2);
                valuelist.Add(r5);
                iconlist.Add(icon4);
                cartid.Add(0);
                itemid.Add(DataSet.GetTask(lst[i].id).item4);
            }
            if (cardid != 0)
            {
                typelist.Add(1);
                // For a card, the value list carries its star instead of an amount, and both id
                // lists carry the card id.
                valuelist.Add(star1);
                iconlist.Add(caticon);
                cartid.Add(cardid);
                itemid.Add(cardid);
            }
            row.TaskInfo(typelist, valuelist, iconlist, cartid, itemid);
        }

    }

    public void OnGetTaskRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        var response = msg.BodyToObject<Msg_s2c_GetTaskRewardAck>();
        // Result 1 means success: the shown tab is asked for again so the claimed task's new state
        // gets drawn, and the money labels are refreshed.
        if (response.result == 1)
        {
            Msg_c2s_GetTaskList msg1 = new Msg_c2s_GetTaskList();
            msg1.show_type = ty;
            Client.Instance.SendMessage(LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg1);
            UpdateMoney();
            if (newrobot == true)
            {
                PopGetRobotPanel2.Open();

                if (response.get_soul_stone_count != 0)
                {
                    PopGetRobotPanel2.Instance.ishave = true;
                    PopGetRobotPanel2.Instance.state2num = response.get_soul_stone_count;
                }
				PopGetRobotPanel2.Instance.NewRobotInfo (robotid, star);
                newrobot = false;
                robotid = 0;
				star =0;
            }
        }
    }
    public void OnTaskListAck(Msg msg)
    {
        Engine.HideWaitingUI();
        var response = msg.BodyToObject<Msg_s2c_GetTaskListAck>();
        // show_type must lie in 0..4, the length of tasklist. The stored list is a copy of the
        // reply's task collection.
        tasklist[response.show_type] = new List<TaskData>(response.task);
        regettask = true;
        markact();
        // Only show types 0, 2 and 4 are sorted claimable-first; types 1 and 3 keep the server's
        // order.
        if (response.show_type == 0 || response.show_type == 2 || response.show_type == 4)
        {
            tasklist[response.show_type].Sort(StateSort);
        }
        // Rows are drawn here only for the shown tab, and regettask makes Update draw them again
        // on the next frame.
        if (ty == response.show_type)
        {
            lstack.Clear();
            lstack.AddRange(tasklist[response.show_type]);
            CreatList(lstack);
        }

    }



    void OnDestroy()
    {
        Instance = null;
    }

    public static TaskPanel Instance = null;
    /// <summary>
    /// Returns the open panel if there is one; otherwise creates the panel under the UI root from
    /// the UITASK prefab.
    /// </summary>
    public static TaskPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[(int)UIType.UITASK]).GetComponent<TaskPanel>();
        return Instance;
    }

    /// <summary>
    /// Clears Instance at once, since Destroy takes effect at the end of the frame; an Open in the
    /// same frame therefore builds a new panel.
    /// </summary>
    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }

        Destroy(Instance.gameObject);
        Instance = null;

    }

}
