/*
 * The defense-fight difficulty chooser offers four fixed levels whose unlock levels come from
 * DataSet.GetDefense(1..4). Start disables and labels the difficulties above the player's level
 * and pushes the main panel position, which OnDestroy pops again. Choosing a difficulty stores it
 * 1-based in UIVFighting.batl, closes the main table and this panel, and opens the fight UI.
 */
using UnityEngine;

public class PopVFightChoiceDifficultyPanel : MonoBehaviour
{
    public UIImageButton[] dif;
    public UIImageButton closebtn;
    public UILabel [] lvlimit;

    public static PopVFightChoiceDifficultyPanel Instance;

    void Start()
    {
        for (int i = 0; i < 4; i++)
        {
            UIEventListener.Get(dif[i].gameObject).onClick = OnChoiceDif;
        }

        for (int i = 0; i < 4; i++)
        {
            // Every label gets its text, but only locked difficulties show it. A defense row at
            // level 30 with the player at level 25 disables that button and shows its label.
            lvlimit[i].text = string.Format(DataSet.text("ui_open_lv_color_1"), DataSet.GetDefense(i + 1).level);
            lvlimit[i].gameObject.SetActive(false);
            
        }

        for (int i = 0; i < 4; i++)
        {
            if (DataSet.GetDefense(i + 1).level > GamePlayer.LocalPlayer.level)
            {
                dif[i].isEnabled = false;
                lvlimit[i].gameObject.SetActive(true);
            }
        }

        UIEventListener.Get(closebtn.gameObject).onClick = OnClose;
        // This push pairs with the pop in OnDestroy, so each panel undoes its own push even when
        // Open replaces it.
        UIMainPanelMove.Instance.PushPosition();
    }

    void Update()
    {
    }

    public void OnChoiceDif(GameObject go)
    {
        for (int i = 0; i < 4; i++)
        {
            if (go == dif[i].gameObject)
            {
                // batl is 1-based, so the first button stores 1.
                UIVFighting.batl = i + 1;
                Debug.Log(UIVFighting.batl);
                MainTable.Close();
                Close();
                UIVFighting.Open();
                return;
            }
        }
    }

    public void OnClose(GameObject go)
    {
        Close();
    }

    void OnDestroy()
    {
        if (UIMainPanelMove.Instance != null)
        {
            UIMainPanelMove.Instance.PopPosition();
        }
        // The panel Open closed in the frame it made another must not forget the new one.
        if (Instance == this)
            Instance = null;
    }

    public static PopVFightChoiceDifficultyPanel Open()
    {
        if (Instance != null)
        {
            Close();
        }
        // Any existing panel is closed first, so at most one panel is tracked, and the newest one
        // wins.
        Instance = NGUITools.AddChild(
            UIManager.Instance.Root.gameObject, UIManager.Instance.UIList[(int)(UIType.PopVFightChoiceDifficultyPanel)]).GetComponent<PopVFightChoiceDifficultyPanel>();

        return Instance;
    }

    public static void Close()
    {
        if (null == Instance)
        {
            return;
        }
        GameObject.Destroy(Instance.gameObject);
        // Instance is nulled at once, while the destruction itself and its OnDestroy come at frame
        // end.
        Instance = null;
    }
}
