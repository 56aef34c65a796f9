/*
 * Takes an account and password, or makes a visitor name tied to this device, stores the choice in
 * Login's static fields and calls Login.LoginToServer. The typed account and password are saved in
 * the user settings, so Start fills them back in on the next visit.
 */
using UnityEngine;

/// <summary>
/// Account screen of the game's own accounts: an account and password, or a visitor, handed to
/// Login for the login request.
/// </summary>
public class UIPanelCreateAccount : MonoBehaviour
{
    public UIInput account;
    public UIInput password;
    public UIImageButton btnlogin;
    public UIImageButton btnvisitor;

    public static UIPanelCreateAccount Instance;

    void Start()
    {
        account.value = Engine.Setting.user_name;
        password.value = Engine.Setting.user_psw;
        UIEventListener.Get(btnlogin.gameObject).onClick = OnLogin;
        UIEventListener.Get(btnvisitor.gameObject).onClick = OnVisitor;
    }

    void OnLogin(GameObject go)
    {
        // The values are saved before the login, so the fields are filled again even if this login
        // fails.
        Engine.Setting.user_name = account.value;
        Engine.Setting.user_psw = password.value;
        Engine.SaveUserSetting();
        Login.last_account = account.value;
        Login.last_password = password.value;
        Login.visitor = false;
        Login.LoginToServer();
    }

    void OnVisitor(GameObject go)
    {
        // A visitor is known by a name kept on this device.
        if (string.IsNullOrEmpty(Engine.Setting.visitor_name))
        {
            // The name is created only once; later visitor logins reuse the stored name.
            Engine.Setting.visitor_name = SystemInfo.deviceUniqueIdentifier;
            Engine.SaveUserSetting();
        }
        Login.visitor = true;
        Login.visitor_name = Engine.Setting.visitor_name;
        Login.LoginToServer();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public static void Open()
    {
        // Open returns nothing, and a second call while the screen is up does nothing.
        if (Instance != null)
        {
            return;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelCreateAccount") as GameObject).GetComponent<UIPanelCreateAccount>();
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
