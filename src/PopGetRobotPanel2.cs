/*
 * Shows a newly gained mech: its name, icon and quality-coloured frame from the card config, the
 * star count given by the caller, and whether it was already owned along with the stones given
 * instead. The caller opens the single instance, sets ishave and state2num, and then calls
 * NewRobotInfo. The back button destroys the popup.
 */
using UnityEngine;

/// <summary>
/// Shows a mech just gained. ishave means the player already owned it, so it came as state2num soul
/// stones instead; callers set both before NewRobotInfo.
/// </summary>
public class PopGetRobotPanel2 : MonoBehaviour {
    public UILabel robotname;
    public UITexture image;
    public UISprite kuang;
    public UILabel starnum;
    public GameObject havetips;
    public UILabel stonenum;
    public UIImageButton btnback;

    public bool ishave;
    public int state2num;

    public static PopGetRobotPanel2 Instance;

    void Start()
    {
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    public void NewRobotInfo(int id, int star)
    {
        // id is a config_card id, while star comes from the caller and not from the table.
        config_card cc = DataSet.GetCard(id);
        robotname.text = cc.name;
        image.mainTexture = ResourceManager.LoadIcon(cc.icon1);
        kuang.color = Util.quality_color(cc.quality);
        starnum.text = star.ToString();
        // Both owned-state values are read here, so they must be set before this call.
        havetips.SetActive(ishave);
        stonenum.text = state2num.ToString();
    }

    public static PopGetRobotPanel2 Open()
    {
        // A second Open while the popup is shown returns it, still showing the last mech until
        // NewRobotInfo is called again.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopGetRobotPanel2") as GameObject).GetComponent<PopGetRobotPanel2>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
