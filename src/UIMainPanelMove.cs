using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the main menu: moves it aside while a popup covers it. Each PushPosition saves where the menu
/// is and moves it to away; PopPosition puts it back where the matching push found it.
/// </summary>
public class UIMainPanelMove : MonoBehaviour {
    public Vector3 away;
    Stack<Vector3> positions = new Stack<Vector3>();

    public static UIMainPanelMove Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void PushPosition()
    {
        positions.Push(transform.localPosition);
        transform.localPosition = away;
    }

    public void PopPosition()
    {
        if (positions.Count > 0)
            transform.localPosition = positions.Pop();
    }
}
