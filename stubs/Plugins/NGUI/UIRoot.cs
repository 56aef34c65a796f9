// Stand-in for NGUI's UIRoot: the enabled roots, each with a fixed virtual height.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();
    public int manualHeight = 720;

    public int activeHeight
    {
        get { return manualHeight; }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}
