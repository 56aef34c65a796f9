/*
 * A level-up popup shows old and new values side by side for level, power, max power and max card
 * count. It closes itself after three seconds or when the close button is pressed. Open
 * instantiates the UILevelUp prefab and keeps one static Instance. The caller then passes the
 * previous level to levelupinfo. Close destroys the parent of the component's transform.
 */
using UnityEngine;

public class LevelupControl : MonoBehaviour
{
    public BitmapFont [] lv;
    public UILabel [] power;
    public UILabel [] powermax;
    public UILabel [] robotlvmax;
    public UILabel opennew;
    public UIImageButton closebtn;
    public GameObject seobj;

    public static LevelupControl Instance;
    /// <summary>
    /// This is a countdown in seconds. Update subtracts frame time and closes the popup on the
    /// first frame after it falls below zero.
    /// </summary>
    float time = 3;

    void Start()
    {

        UIEventListener.Get(closebtn.gameObject).onClick = Oncls;

        if (MainTable.Instance != null)
        {
            // Start also asks the main table, when one exists, to refresh its level-gated entries.
            MainTable.Instance.LevelLimitOpen();
        }
    }
    void Update()
    {
        time -= Time.deltaTime;
        if (time < 0)
        {
            Close();
        }
    }
    
    public void levelupinfo(int oldLevel)
    {
        lv[0].number = oldLevel;
        lv[1].number = GamePlayer.LocalPlayer.level;
        // The old power is derived by subtracting the old level's addPower from the current power.
        // With power 120 and addPower 20, the label shows 100 next to 120.
        power[0].text = string.Format("{0}", GamePlayer.LocalPlayer.power - DataSet.commander[oldLevel - 1].addPower);
        power[1].text = GamePlayer.LocalPlayer.power.ToString();
        // commander is indexed by level minus one, so oldLevel must be at least 1 or this throws.
        powermax[0].text = DataSet.commander[oldLevel - 1].maxPower.ToString();
        powermax[1].text = GamePlayer.LocalPlayer.GetMaxPower().ToString();
        robotlvmax[0].text = DataSet.commander[oldLevel - 1].maxCard.ToString();
        // The current level's row is read with the same level-minus-one index, so level must also
        // be at least 1.
        robotlvmax[1].text = DataSet.commander[GamePlayer.LocalPlayer.level - 1].maxCard.ToString();
        opennew.text = DataSet.text("ui_no");
    }
    public void Oncls(GameObject go)
    {
        Close();
    }
    public static LevelupControl Open()
    {
        if (null != Instance)
        {
            // Close nulls Instance at once, although Destroy only takes effect at frame end, so
            // the new popup replaces the old one in the same call.
            Close();
        }
        Instance = ((GameObject)GameObject.Instantiate(Resources.Load("UILevelUp"))).GetComponentInChildren<LevelupControl>();

        return Instance;
    }

    public static void Close()
    {
        

        if (null == Instance)
        {
            return;
        }
        // The component is found with GetComponentInChildren, so destroying its parent removes the
        // whole prefab instance when the script sits one level below the root.
        GameObject.Destroy(Instance.transform.parent.gameObject);
        Instance = null;
    }
}
