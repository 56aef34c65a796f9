using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The first top-up gifts: which are ready (MainTable's pay_reward list), a way to top up and a way
/// back.
/// </summary>
public class UIFirstTopUpPanel : MonoBehaviour {
    public UIImageButton[] getbtn;
    public UIImageButton topupbtn;
    public UIImageButton backbtn;

    void Start()
    {
        UIEventListener.Get(topupbtn.gameObject).onClick = OnTopUp;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
    }

    /// <summary>
    /// One state a reward (MainTable's pay_reward list): only a 1 can be claimed, so only its button
    /// is enabled.
    /// </summary>
    public void TopupInfo(List<int> state)
    {
        for (int i = 0; i < getbtn.Length && i < state.Count; i++)
        {
            getbtn[i].isEnabled = state[i] == 1;
        }
    }

    public void OnTopUp(GameObject go)
    {
        Close();
        TopUpPanel.Open();
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public static UIFirstTopUpPanel Instance;

    public static UIFirstTopUpPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIFirstTopUpPanel") as GameObject).GetComponent<UIFirstTopUpPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
