using UnityEngine;

public class UIPilotPanel : MonoBehaviour {
    public UITexture pilotimage;
    public UILabel pilotname;
    public UISprite pilotdegree;
    public UILabel degreename;
    public UILabel robotname;

    /// <summary>
    /// Shows gd as the selected pilot, as its CallPilot row does.
    /// </summary>
    public void UIPilotInfo(GameDriver gd)
    {
        pilotimage.mainTexture = ResourceManager.LoadIcon(gd.icon());
        pilotname.text = gd.name();
        pilotdegree.spriteName = gd.GetMR().icon;
        degreename.text = gd.GetMR().name;
        robotname.text = gd.card.GetName();
    }

    public static UIPilotPanel Instance;

    public static UIPilotPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPilotPanel") as GameObject).GetComponent<UIPilotPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
