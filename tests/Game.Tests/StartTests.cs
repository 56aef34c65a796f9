using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The start of the program (J1-J3) against the stand-in servers, started here on free ports.
/// </summary>
[Collection("EngineLoop")]
public class StartTests : IDisposable
{
    readonly string dir = Path.Combine(Path.GetTempPath(), "start-" + Guid.NewGuid().ToString("N"));
    readonly string data;
    readonly GameServer game;
    readonly UpdateServer update;

    public StartTests()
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

    void NewClient()
    {
        if (Client.Instance != null)
        {
            Client.Instance.Disconnect();
        }
        EngineLoop.Reset();
        GamePlayer.LocalPlayer = null;
        Application.persistentDataPath = Path.Combine(dir, "client");
        Host.StartScene("http://127.0.0.1:" + update.Port, "1.0.0");
    }

    /// <summary>
    /// Runs frames until done, at most 300 (10 s of game time, the waiting screen's limit) or the
    /// given count, leaving a socket round trip between two frames.
    /// </summary>
    static void RunUntil(Func<bool> done, int frames = 300)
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
    static T Wait<T>(Func<T> panel) where T : MonoBehaviour
    {
        RunUntil(() => panel() != null);
        EngineLoop.Step();
        return panel();
    }

    static void Click(Component button)
    {
        UIEventListener.Get(button.gameObject).onClick(button.gameObject);
    }

    static void ClickDialog()
    {
        GameObject button = UIDialog.Instance.btnRoot.transform.GetChild(0).gameObject;
        UIEventListener.Get(button).onClick(button);
    }

    int Received(GameWorld.MsgType type)
    {
        lock (game.Received)
        {
            return game.Received.FindAll(m => m.ID == 1 && m.Type == (int)type).Count;
        }
    }

    Login ToLogin()
    {
        RunUntil(() => UISelectLanguagePanel.Instance != null || Login.Instance != null);
        if (UISelectLanguagePanel.Instance != null)
        {
            Click(Wait(() => UISelectLanguagePanel.Instance).btnenglish);
        }
        return Wait(() => Login.Instance);
    }

    void LogIn(string account, string password)
    {
        Click(ToLogin().loginBtn);
        UIPanelCreateAccount panel = Wait(() => UIPanelCreateAccount.Instance);
        panel.account.value = account;
        panel.password.value = password;
        Click(panel.btnlogin);
    }

    [Fact]
    public void StartUpDownloadsTheDataAndLoadsTheTables()
    {
        ToLogin();
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Data.unity3d")));
        Assert.Equal(((List<object>)fastJSON.JSON.Parse(File.ReadAllText(Path.Combine(data, "config_card.json")))).Count, DataSet.card.Count);
        Assert.NotNull(DataSet.world);
        Assert.Equal("Local", DataSet.server[0].name);
        Assert.Equal(UserSetting.Langulage.english, Engine.Setting.langulage);
        Assert.Equal("notice", DataSet.notice);
    }

    [Fact]
    public void ClosedServerIsRefusedAndAnotherCanBeChosen()
    {
        config_server closed = UpdateServer.LocalServer(game.Port, "1.0.0").recommend[0];
        closed.name = "Closed";
        closed.state = 0;
        update.ServerList.recommend = new config_server[] { closed, update.ServerList.recommend[0] };
        Login login = ToLogin();
        Click(login.loginBtn);
        Assert.Equal(DataSet.text("client_engine_3"), UIDialog.Instance.labelText.text);
        Click(login.rechoiceBtn);
        login.serobj[1].gameObject.SendMessage("OnClick");
        Assert.Equal("Local", Engine.Setting.server_name);
        Click(login.loginBtn);
        Wait(() => UIPanelCreateAccount.Instance);
    }

    [Fact]
    public void NewAccountCreatesARoleAndEntersTheFirstLevel()
    {
        LogIn("alice", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Alice";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        Assert.Equal("Alice", GamePlayer.LocalPlayer.name);
        GameCard card = GamePlayer.LocalPlayer.Package.cards[0];
        Assert.Equal(1, card.baseId);
        Assert.Equal(card.GetID(), GamePlayer.LocalPlayer.Group[0]);
    }

    [Fact]
    public void KnownAccountLogsInWithItsPlayer()
    {
        LogIn("bob", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Bob";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        long card = GamePlayer.LocalPlayer.Package.cards[0].GetID();

        NewClient();
        LogIn("bob", "pw");
        Wait(() => MainTable.Instance);
        Assert.Null(UICreatRole.Instance);
        Assert.Equal("Bob", GamePlayer.LocalPlayer.name);
        Assert.Equal(card, GamePlayer.LocalPlayer.Package.cards[0].GetID());
        Assert.Equal(1, GamePlayer.LocalPlayer.Package.cards[0].baseId);
        // The first level was never passed, so the main screen sends the player back into it.
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 2);
    }

    [Fact]
    public void WrongPasswordIsRefused()
    {
        LogIn("dave", "pw");
        Wait(() => UICreatRole.Instance);

        NewClient();
        LogIn("dave", "wrong");
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_password"), UIDialog.Instance.labelText.text);
        EngineLoop.Run(10);
        Assert.NotNull(UIPanelCreateAccount.Instance);
        Assert.Null(UICreatRole.Instance);
        Assert.Null(MainTable.Instance);
    }

    [Fact]
    public void LostConnectionLogsInAgainWithTheSamePlayer()
    {
        LogIn("erin", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Erin";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 1);
        GamePlayer player = GamePlayer.LocalPlayer;
        long card = player.Package.cards[0].GetID();

        // Well within the waiting screen's time-out, which would open the same dialog.
        game.DropSessions();
        RunUntil(() => UIDialog.Instance != null, 30);
        Assert.Equal(DataSet.text("client_engine_6"), UIDialog.Instance.labelText.text);
        ClickDialog();
        RunUntil(() => GamePlayer.LocalPlayer != player);
        Assert.Equal(2, Received(GameWorld.MsgType.eMT_c2s_Login));
        Assert.True(Login.relogin);
        Assert.Equal(player.GetID(), GamePlayer.LocalPlayer.GetID());
        Assert.Equal("Erin", GamePlayer.LocalPlayer.name);
        Assert.Equal(card, GamePlayer.LocalPlayer.Package.cards[0].GetID());
    }

    [Fact]
    public void EmptyServerListQuits()
    {
        update.ServerList.recommend = new config_server[0];
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.text("client_engine_1"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Assert.True(EngineLoop.Quit);
    }

    [Fact]
    public void UnreachableUpdateServerQuits()
    {
        update.Stop();
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.text("client_engine_0"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Assert.True(EngineLoop.Quit);
    }

    [Fact]
    public void OlderClientIsRefusedBeforeConnecting()
    {
        update.ServerList.recommend[0].version = "2.0.0";
        Click(ToLogin().loginBtn);
        Assert.Equal(DataSet.text("ui_version_no_match"), UIDialog.Instance.labelText.text);
        EngineLoop.Run(10);
        Assert.Null(UIPanelCreateAccount.Instance);
    }

    [Fact]
    public void EmptyRoleNameIsRefused()
    {
        LogIn("carol", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = string.Empty;
        Click(role.btnconfirm);
        Assert.Equal(DataSet.text("ui_no_empty_n"), UIDialog.Instance.labelText.text);
        EngineLoop.Run(10);
        Assert.Equal(0, Received(GameWorld.MsgType.eMT_c2s_CreatePlayer));
    }
}
