/*
 * Runs the share-and-invite task panel, which exists as a single instance under the UI root. Start
 * asks the server for two task lists, by the BeforeActive and AppStore show types, and wires the
 * buttons. OnTaskListAck then fills the fixed share-zone task from the AppStore reply and rebuilds
 * the invite rows from the other reply. A successful AnySDK share is reported to the server, and
 * the acks for sharing and for claiming a reward each ask for both lists again, so the panel
 * refreshes after every change. The waiting indicator is shown when requests go out and hidden by
 * the acks.
 */
using UnityEngine;
using System.Collections.Generic;
using anysdk;

public class UISharePanel : MonoBehaviour {

    public UIImageButton btnClose;
    public UIImageButton btnShareZone;
    /// <summary>
    /// Only a share-zone task whose state is 0 leaves this button enabled; OnTaskListAck sets it
    /// from every AppStore reply that has a task.
    /// </summary>
    public UIImageButton btnShareSession;
    public UILabel labelInviteNum;

    /// <summary>
    /// Fixed widget filled from the first task of the AppStore reply; rows under taskInviteRoot are
    /// cloned from taskInvitePrefab instead.
    /// </summary>
    public UIShareTask taskShareZone;
    public UIGrid taskInviteRoot;
    public UIShareTask taskInvitePrefab;

    /// <summary>
    /// Set by Open and cleared by Close and OnDestroy, so at most one panel is reachable through
    /// it.
    /// </summary>
    public static UISharePanel Instance;
    /// <summary>
    /// Rows this panel created; ClearTask destroys their objects before each rebuild.
    /// </summary>
    List<UIShareTask> tasks = new List<UIShareTask>();


    void Start()
    {
        // Both task lists are requested at once; each reply arrives separately through
        // OnTaskListAck.
        SendUpdateTaskState();

        UIEventListener.Get(btnClose.gameObject).onClick = OnClose;
        UIEventListener.Get(btnShareZone.gameObject).onClick = OnShareZone;
        UIEventListener.Get(btnShareSession.gameObject).onClick = OnShareSession;
        UIEventListener.Get(taskShareZone.btnGet.gameObject).onClick = OnGetTaskReward;

        labelInviteNum.text = string.Format(DataSet.text("ui_already_get_p_1"), GamePlayer.LocalPlayer.invite_friend_count);
    }


    void OnClose(GameObject go)
    {
        Close();
        MainTable.Open();
    }


    void OnShareZone(GameObject go)
    {
        Dictionary<string, string> info = new Dictionary<string, string>();
        info["text"] = "Key:" + GamePlayer.LocalPlayer.my_key;
        // Registers this component and the name of ShareExternalCall as the receiver of the share
        // result, before the share starts.
        AnySDKShare.getInstance().setListener(this, "ShareExternalCall");
        AnySDKShare.getInstance().share(info);
    }


    /// <summary>
    /// A share that went out is told to the server, which counts it for the share task.
    /// </summary>
    void ShareExternalCall(string msg)
    {
        Dictionary<string, string> result = AnySDKUtil.stringToDictionary(msg);
        // Only the success code is reported to the server; any other result code is ignored and
        // the waiting UI is not shown.
        if (int.Parse(result["code"]) == (int)AnySDKShareResultCode.kShareSuccess)
        {
            Engine.ShowWaitingUI();
            // The message has no body; the server's reply arrives through OnShareZoneAck.
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_ShareZone, null);
        }
    }


    void OnShareSession(GameObject go)
    {
        // Session sharing only shows the key in a dialog and sends nothing to the server.
        UIDialog.Open("Key:" + GamePlayer.LocalPlayer.my_key);
    }


    public void OnRequestNewKeyAck(Msg msg)
    {
        Engine.HideWaitingUI();
    }


    void SendUpdateTaskState()
    {
        GamePlayer.Msg_c2s_GetTaskList msg = new GamePlayer.Msg_c2s_GetTaskList();
        // This list feeds the invite rows, through the else branch of OnTaskListAck.
        msg.show_type = (int)Task.showType_enum.BeforeActive;
        msg.all = true;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg);

        msg = new GamePlayer.Msg_c2s_GetTaskList();
        // This list feeds the single share-zone task.
        msg.show_type = (int)Task.showType_enum.AppStore;
        msg.all = true;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, msg);

        // One show covers both requests; each OnTaskListAck hides it again.
        Engine.ShowWaitingUI();
    }


    public void OnShareZoneAck(Msg msg)
    {
        Engine.HideWaitingUI();

        // The share is now counted, so both lists are requested again to update progress.
        SendUpdateTaskState();
    }


    public void OnInviteFriendAck(Msg msg)
    {
        Engine.HideWaitingUI();
    }


    void ClearTask()
    {
        foreach (UIShareTask ui in tasks)
        {
            Destroy(ui.gameObject);
        }
        // Emptying the list after destroying the objects keeps the next rebuild from reaching rows
        // that are already gone.
        tasks.Clear();
    }


    public void OnTaskListAck(Msg msg)
    {
        Engine.HideWaitingUI();

        // Replies are told apart by their show type; an empty share-zone list leaves the task as it
        // is.
        GamePlayer.Msg_s2c_GetTaskListAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_GetTaskListAck>();

        // The AppStore show type marks the share-zone reply; every other show type is treated as
        // the invite list.
        if (ack.show_type == (int)Task.showType_enum.AppStore)
        {
            if (ack.task.Length > 0)
            {
                taskShareZone.Init(ack.task[0]);

                // For example, state 1 (claimable) or 2 (claimed) disables further sharing.
                btnShareZone.isEnabled = ack.task[0].state == 0;
            }
        }
        else
        {
            // The rows are replaced rather than added to, so repeated replies don't pile up
            // duplicates.
            ClearTask();
            for (int i = 0; i < ack.task.Length; i++)
            {
                GameObject go = NGUITools.AddChild(taskInviteRoot.gameObject, taskInvitePrefab.gameObject);
                UIShareTask ui = go.GetComponent<UIShareTask>();
                ui.Init(ack.task[i]);
                tasks.Add(ui);

                UIEventListener.Get(ui.btnGet.gameObject).onClick = OnGetTaskReward;
            }
            // The grid lays the new rows out on its next update.
            taskInviteRoot.repositionNow = true;
        }

        labelInviteNum.text = string.Format(DataSet.text("ui_already_get_p_1"), GamePlayer.LocalPlayer.invite_friend_count);
    }


    void OnGetTaskReward(GameObject go)
    {
        // The button must be a direct child of the row object, since the UIShareTask is found on
        // the button's parent.
        UIShareTask ui = go.transform.parent.GetComponent<UIShareTask>();

        GamePlayer.Msg_c2s_GetTaskReward msg=new GamePlayer.Msg_c2s_GetTaskReward();
        msg.taskId = ui.taskData.id;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, msg);

        Engine.ShowWaitingUI();
    }


    public void OnGetTaskRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();

        GamePlayer.Msg_s2c_GetTaskRewardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_GetTaskRewardAck>();
        // Only result 1 triggers a refresh; any other result leaves the lists as they are.
        if (ack.result == 1)
        {
            SendUpdateTaskState();
        }
    }


    void Update()
    {

    }


    void OnDestroy()
    {
        Instance = null;
    }


    public static UISharePanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }

        // The prefab comes from the UI manager's list, indexed by this window's type, and is
        // parented under the UI root.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[(int)UIWindowType.UISharePanel]).GetComponent<UISharePanel>();

        return Instance;
    }


    /// <summary>
    /// Calling Close with no panel open does nothing.
    /// </summary>
    public static void Close()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
            Instance = null;
        }
    }
}
