/*
 * Shows one shared message dialog with zero to three buttons, instantiating the Dialog resource on
 * the first Open and reusing it while it lives. Open hands the text, button labels and callback to
 * Init, which removes the old buttons and builds new ones from the green and red prefabs under
 * btnRoot. A button click closes the dialog and then passes the clicked label's text to the
 * callback, so callers tell buttons apart by their text. Setting the static counterstart makes
 * Update count down on the counter label; when the count runs out it unpauses GameMap and closes
 * the dialog.
 */
using System;
using UnityEngine;

public class UIDialog : MonoBehaviour
{
    /// <summary>
    /// Receives the text of the clicked button's label.
    /// </summary>
    public delegate void BtnClick(string name);

    public UIButton btnRedPrefabs;
    public UIButton btnGreenPrefabs;
    public UIButton btnclose;
    public UILabel counter;
    public UILabel labelText;
    public UIWidget btnRoot;
    /// <summary>
    /// Static, so it belongs to no single dialog; Update counts down only while it is set, and
    /// Close clears it.
    /// </summary>
    public static bool counterstart = false;
    BtnClick onBtnClick;
    /// <summary>
    /// Seconds left on the countdown, 5 when the dialog object is made; only Update changes it.
    /// </summary>
    float time = 5;

    public static UIDialog Instance;

    /// <summary>
    /// Horizontal distance of each button from the center in the two-button layout.
    /// </summary>
    public float offset = 100;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (counterstart)
        {
            // Counts real seconds, which run on while the map's pause holds the time scale at 0.
            time -= RealTime.deltaTime;
            if (time >= 0)
            {
                counter.gameObject.SetActive(true);
                // The cast truncates, so 4.7 seconds left shows as 4, and the last second shows 0.
                counter.text = ((int)time).ToString();
            }
            else
            {
                counter.gameObject.SetActive(false);
                counterstart = false;
                GameMap.Instance.pause = false;
                Close();
            }
        }
    }

    public void Init(string text, string[] btn, BtnClick click)
    {
        labelText.text = text;
        onBtnClick = click;
        // A click on the dialog itself closes it only while it has no buttons.
        UIEventListener.Get(gameObject).onClick = null;
        // Destroy is deferred to the end of the frame, so childCount stays fixed while this loop
        // runs.
        for (int i = 0; i < btnRoot.transform.childCount; i++)
        {
            Destroy(btnRoot.transform.GetChild(i).gameObject);
        }
        CreateButtons(btn);
        // Only a null array centers the text; an empty array leaves the pivot as it was.
        if (btn == null)
        {
            labelText.pivot = UIWidget.Pivot.Center;
        }
    }

    void CreateButtons(string[] btnText)
    {
        if (btnText == null || btnText.Length == 0)
        {
            UIEventListener.Get(gameObject).onClick = OnClickScreen;
        }
        else if (btnText.Length == 1)
        {
            UIButton btn = NGUITools.AddChild(btnRoot.gameObject, btnGreenPrefabs.gameObject).GetComponent<UIButton>();
            UILabel label = btn.GetComponentInChildren<UILabel>();
            label.text = btnText[0];
            UIEventListener.Get(btn.gameObject).onClick = OnClickButton;
            btn.transform.localPosition = Vector3.zero;
        }
        else if (btnText.Length == 2)
        {
            for (int i = 0; i < 2; i++)
            {
                // The first label gets the green prefab and the second gets the red one.
                UIButton btn = NGUITools.AddChild(btnRoot.gameObject, i == 0 ? btnGreenPrefabs.gameObject : btnRedPrefabs.gameObject).GetComponent<UIButton>();
                UILabel label = btn.GetComponentInChildren<UILabel>();
                label.text = btnText[i];
                UIEventListener.Get(btn.gameObject).onClick = OnClickButton;
                // With offset 100, the green button sits at x = 100 and the red one at x = -100.
                btn.transform.localPosition = new Vector3(offset * (i == 0 ? 1: -1) , 0);
            }
            // The close button appears only when the first label equals one of these three
            // localized texts, and a click on it acts like a tap on a dialog with no buttons.
            if (btnText[0] == DataSet.text("ui_按钮_扫荡")
                || btnText[0] == DataSet.text("ui_Masonry_One")
                || btnText[0] == DataSet.text("ui_EquipmentCompound_One"))
            {
                btnclose.gameObject.SetActive(true);
                UIEventListener.Get(btnclose.gameObject).onClick = OnClickScreen;
            }
            else
            {
                btnclose.gameObject.SetActive(false);
            }
        }
        else if (btnText.Length == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                // Green, green and red buttons at x = -125, 0 and 125.
                UIButton btn = NGUITools.AddChild(btnRoot.gameObject, i == 2 ? btnRedPrefabs.gameObject : btnGreenPrefabs.gameObject).GetComponent<UIButton>();
                UILabel label = btn.GetComponentInChildren<UILabel>();
                label.text = btnText[i];
                UIEventListener.Get(btn.gameObject).onClick = OnClickButton;
                btn.transform.localPosition = new Vector3(-125 + 125 * i, 0);
            }
        }
        else
        {
            // Builds no buttons, and because Init has already removed the click handler, the
            // dialog has no click handler at all.
            UnityEngine.Debug.LogError("Dialog Open Param error");
        }
    }

    void OnClickButton(GameObject go)
    {
        // Closed first, so that a dialog the callback opens is a new one and stays; this one is
        // destroyed at the end of the frame, and its callback and button are still here.
        Close();
        if (onBtnClick != null)
        {
            onBtnClick(go.GetComponentInChildren<UILabel>().text);
        }
    }

    /// <summary>
    /// Also closes the breakthrough panel if one is open.
    /// </summary>
    void OnClickScreen(GameObject go)
    {
        Close();
        if(UIDiverBreakThroughPanel.Instance != null) UIDiverBreakThroughPanel.Close();
    }

    void OnDestroy()
    {
        // A dialog closed in the frame another opened must not forget the new one.
        if (Instance == this)
            Instance = null;
    }

    public static UIDialog Open(string text)
    {
        return Open(text, null, null);
    }

    public static UIDialog Open(string text, string[] btn)
    {
        return Open(text, btn, null);
    }

    /// <summary>
    /// 弹出对话框
    /// </summary>
    /// <param name="text">显示文本</param>
    /// <param name="btn">最多三个按钮文字，默认绿色</param>
    public static UIDialog Open(string text, string[] btn, BtnClick click)
    {
        // Reuses the live dialog and replaces its text, buttons and callback; the countdown fields
        // are left as they are.
        if (Instance != null)
        {
            Debug.Log("UIDialog的Instance");
            Instance.Init(text, btn, click);
            return Instance;
        }
        GameObject dialog = Resources.Load("Dialog") as GameObject;
        GameObject clone = GameObject.Instantiate(dialog) as GameObject;
        clone.transform.localPosition = Vector3.zero;
        clone.transform.localScale = Vector3.one;
        Instance = clone.GetComponent<UIDialog>();
        Instance.Init(text, btn, click);
        Debug.Log(Instance);
        return Instance;
    }

    public static void Close()
    {
        if (Instance != null)
        {
            UnityEngine.Object.Destroy(Instance.gameObject);
            // Cleared at once so that an Open later in the same frame builds a new dialog instead
            // of reusing the one being destroyed.
            Instance = null;
        }
        // Runs even when no dialog exists, so no countdown carries over to the next dialog.
        counterstart = false;
    }
}
