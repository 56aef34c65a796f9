using UnityEngine;

/// <summary>
/// Novice guide overlay. StaticShowGuide asks Engine.Update to open it a few frames later, once the
/// screen that asked has built its widgets.
/// </summary>
public class UIPanelGuide : MonoBehaviour
{
    public static int wait_frame_count;
    public static int show_guide_id;
    public int guide_id;

    public static UIPanelGuide Instance;

    void OnDestroy()
    {
        Instance = null;
    }

    public static void StaticShowGuide(int id)
    {
        show_guide_id = id;
        wait_frame_count = 2;
    }

    public void ShowGuide(int id)
    {
        guide_id = id;
        gameObject.SetActive(true);
    }

    public static UIPanelGuide Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelGuide") as GameObject).GetComponent<UIPanelGuide>();
        return Instance;
    }
}
