/*
 * Displays one task row. Init takes the server's task state, looks up the task's static data by
 * id, shows the progress of each positive requirement with a wait or success mark, and then picks
 * the reward button's sprite and enabled state from the state value. EnableButton forwards to the
 * button's isEnabled.
 */
using UnityEngine;

public class UIShareTask : MonoBehaviour
{
    public UIImageButton btnGet;
    public UIToggle toggleWait;
    public UIToggle toggleSuccess;
    public UILabel labelMsg;
    public UIWidget itemSpriteRoot;
    public UILabel[] labelNum;
    public UnityEngine.Transform zoneInstallTip;

    public GamePlayer.task_state taskState;
    /// <summary>
    /// Looked up from the state's id in Init; UISharePanel reads its id when the reward button is
    /// pressed.
    /// </summary>
    public Task taskData;


    void Start()
    {
        UIEventListener.Get(btnGet.gameObject).onClick += OnGetReward;
    }


    private void OnGetReward(UnityEngine.GameObject go)
    {
    }


    public void Init(GamePlayer.task_state state)
    {
        // Resets the button to enabled with the first envelope sprite, so a row that is
        // initialised again does not keep its previous look.
        EnableButton = true;
        btnGet.normalSprite = RT.ENVELOPE_STATUS.spriteName[0];
        btnGet.hoverSprite = RT.ENVELOPE_STATUS.spriteName[0];

        taskState = state;
        taskData = DataSet.GetTask(state.id);

        labelMsg.text = taskData.name;

        bool done = true;
        // labelNum and taskState.param are indexed in step with needNum, so both need at least as
        // many entries.
        for (int i = 0; i < taskData.needNum.Length; i++)
        {
            if (taskData.needNum[i] > 0)
            {
                labelNum[i].gameObject.SetActive(true);
                // For example, progress 2 against a need of 5 shows "2/5".
                labelNum[i].text = taskState.param[i] + "/" + taskData.needNum[i];

                // Success shows only while every positive requirement so far is met; one unmet
                // requirement keeps the wait toggle.
                if (done && taskState.param[i] >= taskData.needNum[i])
                {
                    toggleWait.gameObject.SetActive(false);
                    toggleSuccess.gameObject.SetActive(true);
                }
                else
                {
                    done = false;
                    toggleWait.gameObject.SetActive(true);
                    toggleSuccess.gameObject.SetActive(false);
                }
            }
            else
            {
                // A requirement of zero or less hides its label and does not affect the toggles.
                labelNum[i].gameObject.SetActive(false);
            }
        }


        // 0 - 未达成，未领取
        if (taskState.state == 0)
        {
            EnableButton = true;

            // The install tip is hidden by default; only an AppStore task whose param[0] is 0
            // turns it back on.
            zoneInstallTip.gameObject.SetActive(false);

            // 不需要检查是否安装，直接显示可以领取
            if (taskData.showType == (int)Task.showType_enum.AppStore)
            {
                if (taskState.param[0] == 0)
                {
                    zoneInstallTip.gameObject.SetActive(true);
                    GamePlayer.LocalPlayer.need_send_update_task_state = 1;
                }
                else
                {
                    // An AppStore task whose param[0] is not 0 gets the claimable sprite while its
                    // state is still 0.
                    btnGet.normalSprite = RT.ENVELOPE_STATUS.spriteName[1];
                    btnGet.hoverSprite = RT.ENVELOPE_STATUS.spriteName[1];
                }
            }
        }
        else if (taskState.state == 1) // 已达成，并可领取
        {
            EnableButton = true;

            btnGet.normalSprite = RT.ENVELOPE_STATUS.spriteName[1];
            btnGet.hoverSprite = RT.ENVELOPE_STATUS.spriteName[1];
        }
        else // 已领取
        {
            EnableButton = false;
            btnGet.normalSprite = RT.ENVELOPE_STATUS.spriteName[2];
            btnGet.hoverSprite = RT.ENVELOPE_STATUS.spriteName[2];
        }
        // The pressed and disabled sprites copy the chosen normal sprite, so a claimed row that is
        // disabled still shows sprite 2; UpdateImage applies the change.
        btnGet.pressedSprite = btnGet.normalSprite;
        btnGet.disabledSprite = btnGet.normalSprite;
        btnGet.UpdateImage();
    }


    public bool EnableButton { get { return btnGet.isEnabled; } set { btnGet.isEnabled = value; } }
}
