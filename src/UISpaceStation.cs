/*
 * Runs the space station hub panel: gold and diamond labels, a back button and six tab buttons,
 * each of which makes one sub-panel active and hides the other five. UpdateMoney reads the local
 * player's gold and diamond; Start calls it once, so later changes show only when it is called
 * again. Like the other panels, it exists as a single instance through the static Open and Close.
 */
using UnityEngine;

public class UISpaceStation : MonoBehaviour
{
    public UILabel gold, diamond;
    public UIButton addgold, adddiamond;
    public UIImageButton backbtn;
    /// <summary>
    /// Needs at least six entries; index i opens the panel of OnTab(i + 1).
    /// </summary>
    public UIButton[] tabbtn;
    public GainCardPanel gaincardpanel;
    public TaskPanel taskpanel;
    public TopUpPanel topuppanel;
    public AddCapatityPanel addcapatitypanel;
    public ActivityPanel activitypanel;
    public SystemSetPanel systemsetpanel;

    /// <summary>
    /// Set by Open and cleared by Close and OnDestroy.
    /// </summary>
    public static UISpaceStation Instance;
    

    void Start()
    {
        UpdateMoney();

        UIEventListener.Get(addgold.gameObject).onClick = Onaddgold;
        UIEventListener.Get(adddiamond.gameObject).onClick = Onadddiamond;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        // Tab order: 0 gain card, 1 task, 2 top up, 3 add capacity, 4 activity, 5 system settings.
        UIEventListener.Get(tabbtn[0].gameObject).onClick = OnTab1;
        UIEventListener.Get(tabbtn[1].gameObject).onClick = OnTab2;
        UIEventListener.Get(tabbtn[2].gameObject).onClick = OnTab3;
        UIEventListener.Get(tabbtn[3].gameObject).onClick = OnTab4;
        UIEventListener.Get(tabbtn[4].gameObject).onClick = OnTab5;
        UIEventListener.Get(tabbtn[5].gameObject).onClick = OnTab6;
    }


    void Update()
    {
    }


    /// <summary>
    /// The labels keep their values until this is called again.
    /// </summary>
    public void UpdateMoney()
    {
        gold.text = GamePlayer.LocalPlayer.gold.ToString();
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
    }
    public void Onaddgold(GameObject go)
    {
    }
    public void Onadddiamond(GameObject go)
    {
    }

    public void OnBack(GameObject go)
    {
        // The station is destroyed before the main table opens.
        Close();
        MainTable.Open();
    }

    /// <summary>
    /// Each tab handler sets all six panels explicitly, so adding a panel means updating every
    /// handler.
    /// </summary>
    public void OnTab1(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(true);
        taskpanel.gameObject.SetActive(false);
        topuppanel.gameObject.SetActive(false);
        addcapatitypanel.gameObject.SetActive(false);
        activitypanel.gameObject.SetActive(false);
        systemsetpanel.gameObject.SetActive(false);
    }
    public void OnTab2(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(false);
        taskpanel.gameObject.SetActive(true);
        topuppanel.gameObject.SetActive(false);
        addcapatitypanel.gameObject.SetActive(false);
        activitypanel.gameObject.SetActive(false);
        systemsetpanel.gameObject.SetActive(false);
    }
    public void OnTab3(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(false);
        taskpanel.gameObject.SetActive(false);
        topuppanel.gameObject.SetActive(true);
        addcapatitypanel.gameObject.SetActive(false);
        activitypanel.gameObject.SetActive(false);
        systemsetpanel.gameObject.SetActive(false);
    }
    public void OnTab4(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(false);
        taskpanel.gameObject.SetActive(false);
        topuppanel.gameObject.SetActive(false);
        addcapatitypanel.gameObject.SetActive(true);
        activitypanel.gameObject.SetActive(false);
        systemsetpanel.gameObject.SetActive(false);
    }
    public void OnTab5(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(false);
        taskpanel.gameObject.SetActive(false);
        topuppanel.gameObject.SetActive(false);
        addcapatitypanel.gameObject.SetActive(false);
        activitypanel.gameObject.SetActive(true);
        systemsetpanel.gameObject.SetActive(false);
    }
    public void OnTab6(GameObject go)
    {
        gaincardpanel.gameObject.SetActive(false);
        taskpanel.gameObject.SetActive(false);
        topuppanel.gameObject.SetActive(false);
        addcapatitypanel.gameObject.SetActive(false);
        activitypanel.gameObject.SetActive(false);
        systemsetpanel.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static UISpaceStation Open()
    {
        if (Instance != null)
        {
            return Instance;
        }

        // The prefab is taken from the UI manager's list by this window's type and parented under
        // the UI root.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[(int)UIWindowType.UISpaceStation]).GetComponent<UISpaceStation>();

        return Instance;
    }

    /// <summary>
    /// Returns early when no panel is open, so repeated calls do nothing.
    /// </summary>
    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }

        Destroy(Instance.gameObject);

        Instance = null;
    }
}
