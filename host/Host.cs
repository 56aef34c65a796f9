// The example host: plays Unity's part for the game's start scene, then runs the frames until the game quits.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;

/// <summary>
/// Settings, as "--name value" arguments or GAME_NAME environment variables: data-path (the
/// persistent data folder), master (the update server's address, http://127.0.0.1:8080), version
/// (the client version, 1.0.0), account, password and role (the name of a new role; empty keeps
/// the random one). It clicks the buttons of the start path as a player would.
/// </summary>
public static class Host
{
    static readonly HashSet<GameObject> clicked = new HashSet<GameObject>();
    static string dialog;

    static string Setting(string[] args, string name, string dfV)
    {
        int i = Array.IndexOf(args, "--" + name);
        if (i >= 0 && i + 1 < args.Length)
            return args[i + 1];
        return Environment.GetEnvironmentVariable("GAME_" + name.Replace('-', '_').ToUpperInvariant()) ?? dfV;
    }

    public static void Main(string[] args)
    {
        Application.persistentDataPath = Setting(args, "data-path", Path.Combine(Path.GetTempPath(), "game-data"));
        StartScene(Setting(args, "master", "http://127.0.0.1:8080"), Setting(args, "version", "1.0.0"));
        string account = Setting(args, "account", "player");
        string password = Setting(args, "password", "secret");
        string role = Setting(args, "role", string.Empty);
        while (!EngineLoop.Quit)
        {
            EngineLoop.Step();
            Play(account, password, role);
            Thread.Sleep((int)(EngineLoop.FrameTime * 1000));
        }
    }

    /// <summary>
    /// The start scene holds the Engine with its inspector values; the scene "Main", which the
    /// Engine loads, holds the UIManager with its Root and a prefab at each index of UIList.
    /// </summary>
    public static Engine StartScene(string masterAddress, string version)
    {
        EngineLoop.LevelLoader = LoadLevel;
        // The waiting screen's prefab is saved hidden; UIWaiting.Show shows it.
        ((GameObject)Resources.Load("UIWaiting")).SetActive(false);
        Engine engine = new GameObject("Engine").AddComponent<Engine>();
        engine.masterAddress = masterAddress;
        engine.ClientVersion = version;
        return engine;
    }

    static void LoadLevel(string name)
    {
        if (name != "Main")
            return;
        UIManager ui = Resources.Placeholder("UIManager").AddComponent<UIManager>();
        ui.UIList = new GameObject[38];
        for (int i = 0; i < ui.UIList.Length; i++)
        {
            ui.UIList[i] = (GameObject)Resources.Load("UIList" + i);
        }
    }

    static void Play(string account, string password, string role)
    {
        if (UISelectLanguagePanel.Instance != null)
        {
            Click(UISelectLanguagePanel.Instance.btnenglish);
        }
        if (Login.Instance != null)
        {
            Click(Login.Instance.loginBtn);
        }
        if (UIPanelCreateAccount.Instance != null)
        {
            UIPanelCreateAccount.Instance.account.value = account;
            UIPanelCreateAccount.Instance.password.value = password;
            Click(UIPanelCreateAccount.Instance.btnlogin);
        }
        if (UICreatRole.Instance != null)
        {
            if (role != string.Empty)
            {
                UICreatRole.Instance.rolename.value = role;
            }
            Click(UICreatRole.Instance.btnconfirm);
        }
        string text = UIDialog.Instance != null ? UIDialog.Instance.labelText.text : null;
        if (text != dialog)
        {
            Debug.Log("dialog: " + text);
            dialog = text;
        }
    }

    /// <summary>
    /// Clicks a button once its panel has wired it, and only once.
    /// </summary>
    static void Click(Component button)
    {
        UIEventListener listener = UIEventListener.Get(button.gameObject);
        if (listener.onClick != null && clicked.Add(button.gameObject))
        {
            listener.onClick(button.gameObject);
        }
    }
}
