using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A client against the stand-in servers, started here on free ports, and the player's steps
/// that every job's tests begin with.
/// </summary>
[Collection("EngineLoop")]
public abstract class ClientTest : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
    protected readonly string data;
    protected readonly GameServer game;
    protected readonly UpdateServer update;

    protected ClientTest()
    {
        data = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../data"));
        game = new GameServer(0, data);
        DataBundle.Pack(data, Path.Combine(dir, "files", "Data.unity3d"));
        update = new UpdateServer(0, Path.Combine(dir, "files"), UpdateServer.LocalServer(game.Port, "1.0.0"));
        update.Notice = "notice";
        NewClient();
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Client.Instance.Disconnect();
        game.Stop();
        update.Stop();
        Directory.Delete(dir, true);
    }

    protected void NewClient()
    {
        if (Client.Instance != null)
        {
            Client.Instance.Disconnect();
        }
        EngineLoop.Reset();
        GamePlayer.LocalPlayer = null;
        // A new client is a new process: the download size counts from zero (it only adds up).
        DataSet.NeedUpdateFileSize = 0;
        Application.persistentDataPath = Path.Combine(dir, "client");
        Host.StartScene("http://127.0.0.1:" + update.Port, "1.0.0");
    }

    /// <summary>
    /// Runs frames until done, at most 300 (10 s of game time, the waiting screen's limit) or the
    /// given count, leaving a socket round trip between two frames.
    /// </summary>
    protected static void RunUntil(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineLoop.Step();
            Thread.Sleep(5);
        }
        Assert.True(done());
    }

    /// <summary>
    /// Waits for a panel, then one frame more for its Start to wire its buttons.
    /// </summary>
    protected static T Wait<T>(Func<T> panel) where T : MonoBehaviour
    {
        RunUntil(() => panel() != null);
        EngineLoop.Step();
        return panel();
    }

    protected static void Click(Component button)
    {
        UIEventListener.Get(button.gameObject).onClick(button.gameObject);
    }

    protected static void ClickDialog()
    {
        GameObject button = UIDialog.Instance.btnRoot.transform.GetChild(0).gameObject;
        UIEventListener.Get(button).onClick(button);
    }

    protected int Received(GameWorld.MsgType type)
    {
        lock (game.Received)
        {
            return game.Received.FindAll(m => m.ID == 1 && m.Type == (int)type).Count;
        }
    }

    protected Login ToLogin()
    {
        RunUntil(() => UISelectLanguagePanel.Instance != null || Login.Instance != null);
        if (UISelectLanguagePanel.Instance != null)
        {
            Click(Wait(() => UISelectLanguagePanel.Instance).btnenglish);
        }
        return Wait(() => Login.Instance);
    }

    protected void LogIn(string account, string password)
    {
        Click(ToLogin().loginBtn);
        UIPanelCreateAccount panel = Wait(() => UIPanelCreateAccount.Instance);
        panel.account.value = account;
        panel.password.value = password;
        Click(panel.btnlogin);
    }

    /// <summary>
    /// A new account's role, made on the role screen; the client then asks for the first level.
    /// </summary>
    protected void NewRole(string account, string name)
    {
        LogIn(account, "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = name;
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) >= 1);
    }

    /// <summary>
    /// A new role that has passed the first level, logged in again on the main screen.
    /// </summary>
    protected MainTable PastFirstLevel(string account, string name)
    {
        NewRole(account, name);
        lock (game.accounts)
        {
            game.accounts[account].Player.Get<int[]>("score")[0] = 3;
        }
        NewClient();
        LogIn(account, "pw");
        return Wait(() => MainTable.Instance);
    }
}
