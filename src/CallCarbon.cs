/*
 * Each activity-instance entry in a list logs an analytics event when clicked, giving the player's
 * ten-level band and the activity id. It then shows a not-open notice or hands the activity to the
 * shared difficulty panel. Start gives the image a fixed size and tint.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CallCarbon : MonoBehaviour
{
    public UILabel name;
    public UILabel time;
    public UILabel description;
    public UITexture image;
    public GameObject imageclose;
    /// <summary>
    /// actid is 1-based. It indexes activity_open_state at actid - 1 and is passed to the
    /// difficulty panel as carbontype.
    /// </summary>
    public int actid;

    void Start()
    {
        image.width = 213;
        image.height = 274;
        image.color = new Color(0, 1, 1);
    }



    void Update()
    {
     
    }

    /// <summary>
    /// Maps DayOfWeek, where Sunday is 0, onto a Monday-first 1..7 scale: Sunday gives "7" and
    /// Wednesday gives "3".
    /// </summary>
    string GetDayOfWeekLocal()
    {
        int day = (int)(System.DateTime.Now.DayOfWeek);
        if (day == 0)
        {
            day = 7;
        }
        return day.ToString();
    }




    public void OnClick()
    {
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // Integer division buckets the level. Level 37 gives "30~40", level 40 gives "40~50" and
        // level 9 gives "0~10".
        string namestr = string.Format("{0}~{1}", (GamePlayer.LocalPlayer.level / 10) * 10, ((GamePlayer.LocalPlayer.level / 10) + 1) * 10);
        eventData.Add("等级", namestr);

        eventData.Add("活动副本类型", actid.ToString());
        TalkingDataGA.OnEvent("活动副本事件", eventData);


        config_activity act = DataSet.GetActivity(actid);

        if (!GamePlayer.LocalPlayer.activity_open_state[actid - 1])
        {
            UIDialog.Open(DataSet.text("ui_act_not_open"), null, null);
        }
        else
        {
            // carbontype is set before activation so that the panel's OnEnable, which rebuilds it,
            // reads the new activity. If the panel is already active, SetActive(true) does not run
            // OnEnable again.
            UICarbon.Instance.popdifpanel.carbontype = actid;
            UICarbon.Instance.popdifpanel.gameObject.SetActive(true);
        }

    }
}
