/*
 * Offers three language buttons; each passes its language to UISelectLanguageMgr, closes the panel
 * and shows the login screen. Open and Close keep at most one panel in Instance.
 */
using UnityEngine;

/// <summary>
/// Language selection shown on the first start; a choice is saved and the login screen opens.
/// </summary>
public class UISelectLanguagePanel : MonoBehaviour
{
    public UIButton btnsimplified;
    public UIButton btntraditional;
    public UIButton btnenglish;

    public static UISelectLanguagePanel Instance;

    void Start()
    {
        UIEventListener.Get(btnsimplified.gameObject).onClick = OnSimplified;
        UIEventListener.Get(btntraditional.gameObject).onClick = OnTraditional;
        UIEventListener.Get(btnenglish.gameObject).onClick = OnEnglish;
    }

    void OnSimplified(GameObject go)
    {
        OnSelect(UserSetting.Langulage.simplified_chinese);
    }

    void OnTraditional(GameObject go)
    {
        OnSelect(UserSetting.Langulage.traditional_chinese);
    }

    void OnEnglish(GameObject go)
    {
        OnSelect(UserSetting.Langulage.english);
    }

    void OnSelect(UserSetting.Langulage langulage)
    {
        // Select runs before Close and ShowLogin, so the login screen opens only after the choice
        // has been passed on.
        PureSingleton<UISelectLanguageMgr>.instance.Select(langulage);
        Close();
        Engine.Instance.ShowLogin();
    }

    void OnDestroy()
    {
        // Clears Instance however the panel is destroyed, so a later Open can create it again.
        Instance = null;
    }

    public static void Open()
    {
        if (Instance != null)
        {
            return;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UISelectLanguagePanel") as GameObject).GetComponent<UISelectLanguagePanel>();
    }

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
