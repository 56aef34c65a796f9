using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// A client against the stand-in servers, started here on free ports, and the player's steps
/// that every job's tests begin with, and a battle played by taps on the grid.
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
        int entered = Received(GameWorld.MsgType.eMT_c2s_EnterLevel);
        LogIn(account, "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = name;
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) > entered);
    }

    /// <summary>
    /// A new role that has passed the first level, with the server's state set as given, logged in
    /// again on the main screen.
    /// </summary>
    protected MainTable PastFirstLevel(string account, string name, Action<ServerPlayer> set = null)
    {
        NewRole(account, name);
        lock (game.accounts)
        {
            game.accounts[account].Player.Get<int[]>("score")[0] = 3;
            set?.Invoke(game.accounts[account]);
        }
        NewClient();
        LogIn(account, "pw");
        return Wait(() => MainTable.Instance);
    }

    protected static List<GameBattler> Battlers(GameMapHand map, bool player)
    {
        return map.aStar.actors.OfType<GameBattler>().Where(b => b.hp > 0 && (b.group == map.LocalPlayerGroup) == player).ToList();
    }

    /// <summary>
    /// Runs the frames until the player may act again, or the battle has ended.
    /// </summary>
    protected static void Idle()
    {
        RunUntil(() => !BattleScene.Busy, 2000);
    }

    protected static void Tap(int x, int y)
    {
        Input.Tap(BattleScene.ScreenPoint(x, y));
        EngineLoop.Run(3);
        Idle();
    }

    protected static bool Over()
    {
        return UIPanelBattleSuccess.Instance != null && UIPanelBattleSuccess.Instance.gameObject.activeSelf
            || UIPanelBattleFailed.Instance != null && UIPanelBattleFailed.Instance.gameObject.activeSelf;
    }

    /// <summary>
    /// On each of the player's turns the robot walks next to the nearest enemy and strikes it.
    /// </summary>
    protected static void Fight(GameMapHand map)
    {
        for (int turn = 0; turn < 30 && !Over(); turn++)
        {
            Idle();
            List<GameBattler> robots = Battlers(map, true);
            List<GameBattler> enemys = Battlers(map, false);
            if (Over() || robots.Count == 0 || enemys.Count == 0)
            {
                continue;
            }
            GameBattler robot = robots[0];
            GameBattler enemy = enemys.OrderBy(e => battle.BattleAStar.Distance(robot, e)).First();
            if (battle.BattleAStar.Distance(robot, enemy) > 1)
            {
                int x = enemy.x + (robot.x < enemy.x ? -1 : robot.x > enemy.x ? 1 : 0);
                int y = x == enemy.x ? enemy.y + (robot.y < enemy.y ? -1 : 1) : enemy.y;
                Tap(x, y);
            }
            Tap(enemy.x, enemy.y);
        }
        RunUntil(Over, 2000);
    }
}
