/*
 * Plays campaign battles in the client against the test server, driving the real panels by taps
 * and clicks, then checks both the client's GamePlayer and the server's account objects.
 * FirstLevel makes a new role and waits until its first level is loaded as a GameMapFB with the
 * skill list up. EnterLevel asks for other levels directly, with the same request the main screen
 * sends. Server-side state is changed only inside lock(game.accounts). The Collection attribute
 * keeps these tests from running in parallel with the others that share the engine loop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign battle: the first level's map from the server, played by taps on the grid to its
/// result, the rewards and the way back to the main screen.
/// </summary>
[Collection("EngineLoop")]
public class BattleTests : ClientTest
{
    /// <summary>
    /// The main screen's own request for a level, with the player's team; MainTable answers it.
    /// </summary>
    static void EnterLevel(int id)
    {
        // Message ID 1 and the team come from the local player, so the server sees the same
        // request as from the main screen. The map popup is skipped, which lets a test ask for a
        // level the map would not open.
        GameWorld.Msg_c2s_EnterLevel enter = new GameWorld.Msg_c2s_EnterLevel();
        enter.levelId = id;
        enter.group = GamePlayer.LocalPlayer.Group;
        Client.Instance.SendMessage(1, (int)GameWorld.MsgType.eMT_c2s_EnterLevel, enter);
    }

    GameMapFB FirstLevel(string account)
    {
        NewRole(account, account);
        GameMapFB map = null;
        // A new role goes straight into level 1, and the wait needs both the GameMapFB and the
        // active skill list, with 600 as the limit given to RunUntil. The assignment inside the
        // condition keeps the map found on the last check, so the map returned is the one the wait
        // saw.
        RunUntil(() => (map = GameMap.Instance as GameMapFB) != null && UIPanelSkillList.Instance != null && UIPanelSkillList.Instance.gameObject.activeSelf, 600);
        Idle();
        return map;
    }

    [Fact]
    public void FirstLevelIsWonByTapsAndTheMainScreenFollows()
    {
        GameMapFB map = FirstLevel("ann");
        // The gold item sits at index 0 of items (item ID 1, as the server's Item(1) check in the
        // relogin test shows). It is read before the battle so the reward can be checked as a
        // difference.
        int gold = GamePlayer.LocalPlayer.Package.items[0];
        int power = GamePlayer.LocalPlayer.power;
        // Level 1 starts with two enemies and exactly one robot (Single throws otherwise), at full
        // hp.
        Assert.Equal(2, Battlers(map, false).Count);
        GameBattler robot = Battlers(map, true).Single();
        Assert.Equal(robot.maxhp(), robot.hp);

        // Tapping the robot selects it as map.target. The next tap, on the cell left of the enemy
        // (x - 1), moves the robot there, and a tap on the enemy's own cell then attacks, so the
        // enemy's hp must drop.
        Tap(robot.x, robot.y);
        Assert.Same(robot, map.target);
        GameBattler enemy = Battlers(map, false)[0];
        Tap(enemy.x - 1, enemy.y);
        Assert.Equal(enemy.x - 1, robot.x);
        Assert.Equal(enemy.y, robot.y);
        int hp = enemy.hp;
        Tap(enemy.x, enemy.y);
        Assert.True(enemy.hp < hp);

        Fight(map);
        Assert.True(UIPanelBattleSuccess.Instance.gameObject.activeSelf);
        UIPanelBattleSuccess success = UIPanelBattleSuccess.Instance;
        // The reward labels fill in after the panel shows, so the gold text is awaited and only
        // its ending is checked. Exp must be exactly the green-tagged +100.
        RunUntil(() => success.gold.text != null && success.gold.text.EndsWith("+100"));
        Assert.Equal("[00ff00]+100", success.exp.text);
        // score[0] is level 1's entry and holds 3 after the win. The win also lifts the player
        // from level 1 to 2 and adds 100 to the gold item.
        Assert.Equal(3, GamePlayer.LocalPlayer.score[0]);
        Assert.Equal(2, GamePlayer.LocalPlayer.level);
        Assert.Equal(gold + 100, GamePlayer.LocalPlayer.Package.items[0]);
        // The level's 6 taken, then the first commander row's 5 for the level gained.
        Assert.Equal(power - 6 + 5, GamePlayer.LocalPlayer.power);

        EngineLoop.Run(40);
        Click(success.btnReturn.transform);
        Wait(() => MainTable.Instance);
        Assert.True(GamePlayer.LocalPlayer.score[0] > 0);
        Assert.Equal(1, Received(GameWorld.MsgType.eMT_c2s_EnterLevel));
        // The level-up display shows the old and new level, 1 and 2. It must then close by itself
        // within the second limit, since nothing is clicked.
        RunUntil(() => LevelupControl.Instance != null, 60);
        Assert.Equal(1, LevelupControl.Instance.lv[0].number);
        Assert.Equal(2, LevelupControl.Instance.lv[1].number);
        RunUntil(() => LevelupControl.Instance == null, 120);
    }

    [Fact]
    public void LostBattleShowsTheFailedPanelAndGivesNothing()
    {
        PastFirstLevel("fay", "Fay");
        ServerObject player = game.accounts["fay"].Player;
        lock (game.accounts)
        {
            // score[1] = 1 marks level 2 as cleared on the server. The refused-entry test below
            // shows that this is what opens level 3.
            player.Get<int[]>("score")[1] = 1;
        }
        int gold = GamePlayer.LocalPlayer.Package.items[0];
        // The third level, whose guard outmatches the robot.
        EnterLevel(3);
        UIPanelSkillList skills = null;
        // The assignment in the condition keeps the panel that was found, so the loop below can
        // test it on each turn.
        RunUntil(() => (skills = UIPanelSkillList.Instance) != null && skills.gameObject.activeSelf, 600);
        // For up to 30 turns the player only waits whenever the skill list is up, leaving the
        // guard to attack, and the loop stops early once Over() is true. The final RunUntil gives
        // the battle 2000 more to end.
        for (int turn = 0; turn < 30 && !Over(); turn++)
        {
            Idle();
            if (skills.gameObject.activeSelf)
            {
                Click(skills.btnWait);
            }
            EngineLoop.Run(3);
        }
        RunUntil(Over, 2000);
        Assert.True(UIPanelBattleFailed.Instance.gameObject.activeSelf);
        Assert.False(UIPanelBattleSuccess.Instance.gameObject.activeSelf);
        // The checks run after the waiting overlay closes. Level 3's score and count stay 0, the
        // gold is unchanged and the player level stays 1.
        RunUntil(() => !UIWaiting.Instance.gameObject.activeSelf);
        Assert.Equal(0, GamePlayer.LocalPlayer.score[2]);
        Assert.Equal(0, GamePlayer.LocalPlayer.count[2]);
        Assert.Equal(gold, GamePlayer.LocalPlayer.Package.items[0]);
        Assert.Equal(1, GamePlayer.LocalPlayer.level);
    }

    [Fact]
    public void ReloginAfterTheBattleEndedSendsTheResultAgain()
    {
        GameMapFB map = FirstLevel("gus");
        int gold = GamePlayer.LocalPlayer.Package.items[0];
        // DropSessions cuts the client off mid-battle, and the dialog with the text of
        // client_engine_6 must appear within 30.
        game.DropSessions();
        RunUntil(() => UIDialog.Instance != null, 30);
        Assert.Equal(DataSet.text("client_engine_6"), UIDialog.Instance.labelText.text);

        // The battle goes on offline; its result cannot reach the server.
        Fight(map);
        Assert.True(UIPanelBattleSuccess.Instance.gameObject.activeSelf);
        // The old GamePlayer is kept so the wait below can see a new one replace it once the
        // dialog is clicked and the client logs in again.
        GamePlayer before = GamePlayer.LocalPlayer;
        ClickDialog();
        RunUntil(() => GamePlayer.LocalPlayer != before);
        UIPanelBattleSuccess success = UIPanelBattleSuccess.Instance;
        RunUntil(() => success.gold.text != null && success.gold.text.EndsWith("+100"));
        // After the relogin the success panel shows the reward. The server holds exactly one
        // PassLevel message, and its gold item 1 went up by 100.
        Assert.Equal(3, GamePlayer.LocalPlayer.score[0]);
        lock (game.Received)
        {
            Assert.Single(game.Received.FindAll(m => m.Type == (int)GamePlayer.MsgType.eMT_c2s_PassLevel));
        }
        Assert.Equal(gold + 100, game.accounts["gus"].Item(1));
    }

    [Fact]
    public void LockedLevelAndMissingPowerAreRefused()
    {
        PastFirstLevel("hal", "Hal");
        // Only level 1 is cleared here, so asking for level 3 is refused with the text of
        // error_level_not_open.
        EnterLevel(3);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_level_not_open"), UIDialog.Instance.labelText.text);
        Click(UIDialog.Instance);
        // The closed dialog goes at the end of the frame (its OnDestroy clears Instance).
        EngineLoop.Step();
        Assert.Null(UIDialog.Instance);

        lock (game.accounts)
        {
            // Items are stored at ID - 1, so this sets the power item to 5. That is one short of
            // level 2's cost of 6 (the power check in the first test).
            game.accounts["hal"].Package.Get<int[]>("items")[GamePlayer.ITEM_PWOER_ID - 1] = 5;
        }
        EnterLevel(2);
        // The wait ends on either the dialog or a map. A level that was wrongly entered would
        // therefore fail the checks below instead of timing out.
        RunUntil(() => UIDialog.Instance != null || GameMap.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_not_enough_power"), UIDialog.Instance.labelText.text);
        // Ten more runs confirm that no map appears later and that the main screen stays open.
        EngineLoop.Run(10);
        Assert.Null(GameMap.Instance);
        Assert.NotNull(MainTable.Instance);
    }
}
