/*
 * Plays the client through the same text command interpreter the host uses, and checks what it
 * prints, which screens are open, and which messages reached the server. Do waits until Commands
 * reports ready, clears the shared output buffer, applies one line, and returns only that line's
 * output. The tests cover taps by name, typing into fields, name lookup failures, disabled and
 * ambiguous targets, and objects hidden by game state.
 */
using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's commands as the host applies them, against the stand-in servers.
/// </summary>
[Collection("EngineLoop")]
public class HostTests : ClientTest
{
    readonly Commands commands = new Commands();
    readonly StringWriter output = new StringWriter();

    /// <summary>
    /// Applies a command line once the game is ready for it, as the host does, and gives what it
    /// printed.
    /// </summary>
    string Do(string line)
    {
        // Gives the game at most 300 steps, 5 ms apart, to become ready. The assert then turns a
        // stalled game into a failure instead of a hang.
        for (int i = 0; i < 300 && !commands.Ready; i++)
        {
            commands.Step();
            Thread.Sleep(5);
        }
        Assert.True(commands.Ready);
        // Clearing first makes the returned text hold only this command's output.
        output.GetStringBuilder().Clear();
        commands.Apply(line, output);
        return output.ToString();
    }

    GameWorld.Msg_c2s_CreatePlayer CreatePlayer()
    {
        // Locked because the server side adds to game.Received while the test reads it.
        lock (game.Received)
        {
            // Only a create-player message with ID 1 counts. The method gives null until one has
            // arrived.
            Msg msg = game.Received.Find(m => m.ID == 1 && m.Type == (int)GameWorld.MsgType.eMT_c2s_CreatePlayer);
            return msg == null ? null : msg.BodyToObject<GameWorld.Msg_c2s_CreatePlayer>();
        }
    }

    [Fact]
    public void StartPathIsPlayedByTapsAndTyping()
    {
        Do("click btnenglish");
        Do("click loginBtn");
        Do("type account alice");
        Do("type password pw");
        Do("click btnlogin");
        Do("click btnrobot[1]");
        Do("click seltimage");
        Do("click btnrole[5]");
        Do("type rolename Alice");
        // The robot chosen with btnrobot[1] shows up in the robotname line of the screen listing.
        Assert.Contains("/robotname: " + DataSet.text("ui_role2_n"), Do("show"));
        Do("click btnconfirm");
        // The create request goes out asynchronously, so the game is stepped until the server has
        // received it.
        for (int i = 0; i < 300 && CreatePlayer() == null; i++)
        {
            commands.Step();
            Thread.Sleep(5);
        }
        GameWorld.Msg_c2s_CreatePlayer request = CreatePlayer();
        // The request carries the robot index chosen with btnrobot[1], the icon picked by
        // btnrole[5], and the typed name.
        Assert.Equal(1, request.actorIndex);
        Assert.Equal("03创建界面_头像6", request.icon);
        Assert.Equal("Alice", request.name);
    }

    [Fact]
    public void UnknownNameChangesNothing()
    {
        string screen = Do("show");
        Assert.Contains("btnenglish", screen);
        // An unknown name only prints a notice and leaves the screen listing exactly as before.
        Assert.Equal("no such object: btnfrench" + Environment.NewLine, Do("click btnfrench"));
        Assert.Equal(screen, Do("show"));
        Assert.NotNull(UISelectLanguagePanel.Instance);
    }

    [Fact]
    public void LockedDifficultyTakesNoClick()
    {
        PastFirstLevel("hal", "Hal", sp => sp.Player.Get<bool[]>("open_states")[(int)GamePlayer.Functions.Activity] = true);
        Do("click btns[0]");
        RunUntil(() => GamePlayer.LocalPlayer.activity_open_state[0]);
        Do("click son(Clone)");
        // The screen listing marks disabled objects with a "disabled" prefix before their full
        // path.
        Assert.Contains("disabled UIManager/Root/UICarbonPanel(Clone)/popdifpanel/difficultybtn[1]" + Environment.NewLine, Do("show"));
        // Clicking a disabled object prints a notice and taps nothing, so no group panel opens.
        Assert.Equal("disabled: difficultybtn[1]" + Environment.NewLine, Do("click difficultybtn[1]"));
        Do("show");
        Assert.Null(PopSetGroupPanel.Instance);
    }

    [Fact]
    public void ClickWithANumberTapsThatMatch()
    {
        PastFirstLevel("nina", "Nina");
        Do("click btns[8]");
        // Each of the five lists rebuilds the rows as it comes.
        RunUntil(() => TaskPanel.Instance.tasklist[4] != null);
        // A name that matches several objects is refused as ambiguous. A trailing number picks
        // which match to tap, counting from 1.
        Assert.StartsWith("ambiguous name: GetAwardBtn", Do("click GetAwardBtn"));
        // The second row's task, not done, leads to where it is done.
        Do("click GetAwardBtn 2");
        Do("show");
        Assert.Null(TaskPanel.Instance);
        Assert.NotNull(GainCardPanel.Instance);
    }

    [Fact]
    public void UnionOnlyButtonsAreHiddenWithNoUnion()
    {
        PastFirstLevel("una", "Una", sp => sp.Player.Get<bool[]>("open_states")[(int)GamePlayer.Functions.Union] = true);
        Do("click btns[11]");
        // With no union, the create button is listed, while the leave button is not present at
        // all.
        Assert.Contains("/btncreate" + Environment.NewLine, Do("show"));
        Assert.Equal("no such object: btnleave" + Environment.NewLine, Do("click btnleave"));
    }
}
