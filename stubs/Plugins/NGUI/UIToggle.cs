// Stand-in for NGUI's UIToggle: a check box; turning one on turns off the others of its group.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
    static List<UIToggle> list = new List<UIToggle>();

    public int group;
    public bool startsActive;
    bool mIsActive;
    bool mStarted;

    public bool startsChecked
    {
        get { return startsActive; }
        set { startsActive = value; }
    }

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        // Turning off a toggle that has a group works here, while NGUI's UIToggle keeps it on
        // unless optionCanBeNone is set.
        set
        {
            if (!mStarted)
                startsActive = value;
            else
                Set(value);
        }
    }

    public static UIToggle GetActiveToggle(int group)
    {
        foreach (UIToggle t in list)
            if (t.group == group && t.value)
                return t;
        return null;
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }

    void Start()
    {
        mStarted = true;
        Set(startsActive);
    }

    void Set(bool state)
    {
        if (state && group != 0)
            foreach (UIToggle t in list.ToArray())
                if (t != this && t.group == group)
                    t.value = false;
        mIsActive = state;
    }
}
