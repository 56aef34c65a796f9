using System.Collections.Generic;
using UnityEngine;

public class UIFirstTopUpPanel : MonoBehaviour {
    public UIImageButton[] getbtn;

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
