/*
 * Shows the notice text in one panel. Open creates the panel under the UI root from a resource the
 * first time, and after that it only reactivates it. Closing just hides the panel, and OnDestroy
 * clears Instance so that the next Open builds it again.
 */
using UnityEngine;

/// <summary>
/// Notice panel: shows the notice text the update server gave (DataSet.notice).
/// </summary>
public class UIUpDateLogPanel : MonoBehaviour
{
    public UILabel content;
    public UIButton btnclose;

    public static UIUpDateLogPanel Instance;

    void Start()
    {
        // Start runs only once, so reopening the hidden panel keeps the text that was read the
        // first time.
        content.text = DataSet.notice;
        UIEventListener.Get(btnclose.gameObject).onClick = OnClose;
    }

    void OnClose(GameObject go)
    {
        gameObject.SetActive(false);
    }

    public static void Open()
    {
        if (Instance == null)
        {
            Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIUpDateLogPanel") as GameObject).GetComponent<UIUpDateLogPanel>();
        }
        Instance.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
