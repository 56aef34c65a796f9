/*
 * Drives the campaign map screen UIFighting and its level popup PopFightPanel. It covers which
 * chapters and gates are open, how a team picked in the popup is saved on the server and sent with
 * EnterLevel, what stops a level being entered, and the guide and story dialogs. Role and
 * PastFirstLevel prepare the server account before the client logs in; later changes are made
 * under lock(game.accounts) and reach the client only after NewClient and LogIn. OpenMap and
 * OpenGate open screens as a player would, Sent reads requests the server got, and Fight plays a
 * battle to a win with simple taps.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign map (J4 past level 1): chapters and gates, the level popup and its team (J40), and
/// the novice guide (J45).
/// </summary>
[Collection("EngineLoop")]
public class CampaignTests : ClientTest
{
    /// <summary>
    /// A role past level 1 at the given player level, with a second robot, on the main screen.
    /// </summary>
    MainTable Role(string account, int level)
    {
        // The setup delegate sets the player level and builds a card with game.builder.Card(sp,
        // 2). It keeps the first card in slot 0, so the package ends with exactly two robots.
        return PastFirstLevel(account, account, sp =>
        {
            sp.Player["level"] = level;
            ServerObject card = game.builder.Card(sp, 2);
            sp.Package["cards"] = new long[] { sp.Package.Get<long[]>("cards")[0], card.id };
        });
    }

    static UIFighting OpenMap(MainTable main)
    {
        // btns[1] is the button that opens the campaign map. Wait returns the panel once its
        // Instance is set.
        Click(main.btns[1]);
        return Wait(() => UIFighting.Instance);
    }

    static PopFightPanel OpenGate(UIFighting map, int gate)
    {
        // Gate indices start at 0, so gate 1 is the second gate of the chapter shown, level 1-2 in
        // chapter 1. OnClick is called directly, not through Click.
        map.gateObj[gate].OnClick();
        return Wait(() => PopFightPanel.Instance);
    }

    List<T> Sent<T>(long id, int type)
    {
        lock (game.Received)
        {
            // Requests are matched on message ID and type under lock(game.Received). FindAll
            // copies the matches in the list's order, so the result can be indexed after the lock
            // is released.
            return game.Received.FindAll(m => m.ID == id && m.Type == type).ConvertAll(m => m.BodyToObject<T>());
        }
    }

    static bool Won()
    {
        return UIPanelBattleSuccess.Instance != null && UIPanelBattleSuccess.Instance.gameObject.activeSelf;
    }

    /// <summary>
    /// On each of the player's turns the robot to act walks next to the nearest enemy and strikes
    /// it, as in the battle's tests.
    /// </summary>
    static void Fight(GameMapFB map)
    {
        // Up to 30 turns are played. Each turn checks Won() again after Idle, since the last
        // strike may end the battle, and skips the turn when no robot is left to act.
        for (int turn = 0; turn < 30 && !Won(); turn++)
        {
            Idle();
            List<GameBattler> robots = Battlers(map, true);
            List<GameBattler> enemys = Battlers(map, false);
            if (Won() || robots.Count == 0)
            {
                continue;
            }
            if (enemys.Count == 0)
            {
                // The next wave comes once the robots have waited out the turn.
                Click(UIPanelSkillList.Instance.btnWait);
                Idle();
                continue;
            }
            // The selected robot keeps acting while it is still among the robots; otherwise the
            // first robot acts.
            GameBattler robot = robots.Contains(map.target) ? map.target : robots[0];
            // The nearest enemy is picked by BattleAStar.Distance; OrderBy keeps the first of
            // enemies that are equally near.
            GameBattler enemy = enemys.OrderBy(e => battle.BattleAStar.Distance(robot, e)).First();
            if (battle.BattleAStar.Distance(robot, enemy) > 1)
            {
                // This picks the cell beside the enemy on the robot's side: x steps one toward the
                // robot, and only when both share a column does y step instead. Robot (2,5) and
                // enemy (6,3) give x = 6 - 1 = 5 and y = 3, so the tap is at (5,3). Robot (6,8)
                // and enemy (6,3) give x = 6 and y = 3 + 1 = 4.
                int x = enemy.x + (robot.x < enemy.x ? -1 : robot.x > enemy.x ? 1 : 0);
                int y = x == enemy.x ? enemy.y + (robot.y < enemy.y ? -1 : 1) : enemy.y;
                Tap(x, y);
                if (battle.BattleAStar.Distance(robot, enemy) > 1)
                {
                    // Out of reach: the robot waits for the enemy to come.
                    Click(UIPanelSkillList.Instance.btnWait);
                    Idle();
                    continue;
                }
            }
            // Now adjacent, the robot strikes with a tap on the enemy's cell.
            Tap(enemy.x, enemy.y);
        }
        // Once the loop ends, the battle gets up to 2000 more to reach the win.
        RunUntil(Won, 2000);
    }

    [Fact]
    public void ALevelPastTheFirstIsPlayedFromTheMapWithTheSavedTeam()
    {
        UIFighting map = OpenMap(Role("ivy", 1));
        PopFightPanel pop = OpenGate(map, 1);
        ((CallRobot)pop.robotObj[1]).OnClick();
        // The second robot is added with robotObj[1]. rtid is cloned before the fight so that
        // later changes to the popup's array cannot affect the checks.
        long[] team = (long[])pop.rtid.Clone();
        Click(pop.btnfight);
        GameMapFB battle = null;
        RunUntil(() => (battle = GameMap.Instance as GameMapFB) != null && UIPanelSkillList.Instance != null && UIPanelSkillList.Instance.gameObject.activeSelf, 600);
        // Entering the level closes the chapter map.
        Assert.Null(UIFighting.Instance);
        // The robots on the battle map must be the team's two cards, compared by card ID in
        // ascending order.
        Assert.Equal(new[] { team[0], team[1] }, Battlers(battle, true).Select(b => ((GameCharactor)b).card.GetID()).OrderBy(id => id));
        // The server's groups equal the team, so entering the level saved it.
        Assert.Equal(team, game.accounts["ivy"].Player.Get<long[]>("groups"));

        Fight(battle);
        UIPanelBattleSuccess success = UIPanelBattleSuccess.Instance;
        // score[1] is level 2's entry; waiting for it means the win has reached the player before
        // Return is clicked.
        RunUntil(() => GamePlayer.LocalPlayer.score[1] > 0);
        EngineLoop.Run(40);
        Click(success.btnReturn.transform);
        // Back on the chapter, the arrow on the next gate, 1-3.
        map = Wait(() => UIFighting.Instance);
        // The return leads to the chapter, not the main screen. Gate 1-2 now shows state[1], the
        // state that the cleared level 1 shows in the next test.
        Assert.Null(MainTable.Instance);
        Assert.Equal(3, map.jumpgate);
        Assert.True(map.gateObj[2].seobj.activeSelf);
        Assert.True(map.gateObj[1].state[1].gameObject.activeSelf);
    }

    [Fact]
    public void AGatePastTheFirstEntersWithTheSavedTeam()
    {
        MainTable main = Role("cat", 1);
        // The card IDs of the two robots are read before any change, so the team can be checked by
        // ID below.
        long first = GamePlayer.LocalPlayer.Package.cards[0].GetID();
        long second = GamePlayer.LocalPlayer.Package.cards[1].GetID();
        UIFighting map = OpenMap(main);

        // Inactive children are included (true), so the locked chapter 2 is counted too.
        CallChapter[] chapters = map.chapterroot.GetComponentsInChildren<CallChapter>(true);
        Assert.Equal(2, chapters.Length);
        Assert.Equal("Chapter 1", chapters[0].chaptername.text);
        Assert.Equal("1-2", map.gateObj[1].chapter.text);
        // The gate shows its chapter-gate number and level 2's power cost of 6, which the popup
        // repeats below.
        Assert.Equal("Power 6", map.gateObj[1].powerneed.text);
        // Level 1 is cleared with three stars, level 2 is the next to play, level 3 is locked.
        Assert.True(map.gateObj[0].state[1].gameObject.activeSelf);
        Assert.True(map.gateObj[0].star[2].gameObject.activeSelf);
        Assert.True(map.gateObj[1].state[0].gameObject.activeSelf);
        Assert.False(map.gateObj[2].state[0].gameObject.activeSelf);
        // A locked gate's OnClick opens no popup, even after a step.
        map.gateObj[2].OnClick();
        EngineLoop.Step();
        Assert.Null(PopFightPanel.Instance);

        // The team: the second robot in, the first out, saved on the way back.
        PopFightPanel pop = OpenGate(map, 1);
        Assert.Equal("6", pop.power.text);
        // kuang[0] is the frame on team slot 0, shown while the first robot is in it. Clicking
        // robotset[0] empties that slot and hides the frame.
        Assert.True(pop.kuang[0].gameObject.activeSelf);
        ((CallRobot)pop.robotObj[1]).OnClick();
        Assert.Equal(second, pop.rtid[1]);
        Click(pop.robotset[0]);
        Assert.False(pop.kuang[0].gameObject.activeSelf);
        // Closing with btnback saves the team. The six-slot groups holds 0 for the emptied slot 0
        // and the second robot in slot 1.
        Click(pop.btnback);
        RunUntil(() => PopFightPanel.Instance == null);
        Assert.Equal(new long[] { 0, second, 0, 0, 0, 0 }, game.accounts["cat"].Player.Get<long[]>("groups"));

        // After a new login the saved team fills the popup and enters level 2.
        NewClient();
        LogIn("cat", "pw");
        map = OpenMap(Wait(() => MainTable.Instance));
        pop = OpenGate(map, 1);
        Assert.Equal(0, pop.rtid[0]);
        Assert.Equal(second, pop.rtid[1]);
        // The count before the click is also the index of the request this click adds, since Sent
        // lists every EnterLevel from ID 1 in order. With 2 received before, Sent(...)[2] is the
        // third, the one from this click.
        int entered = Received(GameWorld.MsgType.eMT_c2s_EnterLevel);
        Click(pop.btnfight);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) > entered);
        GameWorld.Msg_c2s_EnterLevel enter = Sent<GameWorld.Msg_c2s_EnterLevel>(1, (int)GameWorld.MsgType.eMT_c2s_EnterLevel)[entered];
        Assert.Equal(2, enter.levelId);
        Assert.Equal(new long[] { 0, second, 0, 0, 0, 0 }, enter.group);
        // The two robots differ, so the team checks above could not pass with the first robot in
        // slot 1.
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void ChaptersOpenByLevelAndEliteGatesAfterTheNormalOnes()
    {
        UIFighting map = OpenMap(Role("dan", 1));
        CallChapter[] chapters = map.chapterroot.GetComponentsInChildren<CallChapter>(true);
        // Chapter 2 is locked at player level 1, and its name is replaced by the red-tagged
        // notice. Clicking it leaves chapter 1 shown (first gate lvid 1, currentcp 1).
        Assert.Equal("[ff0000]Opens at level 2", chapters[1].chaptername.text);
        chapters[1].OnClick();
        Assert.Equal(1, map.gateObj[0].lvid);
        Assert.Equal(1, map.currentcp);
        // Chapter 1's elite gates wait for the level before the first of them, 2-1.
        Click(map.elitebtn);
        // Elite gates have their own lvids, 7 for chapter 1's first. That gate is not playable yet
        // and opens no popup.
        Assert.Equal(7, map.gateObj[0].lvid);
        Assert.False(map.gateObj[0].state[0].gameObject.activeSelf);
        map.gateObj[0].OnClick();
        EngineLoop.Step();
        Assert.Null(PopFightPanel.Instance);

        lock (game.accounts)
        {
            ServerObject p = game.accounts["dan"].Player;
            p["level"] = 2;
            // score[1], [2] and [5] mark levels 2, 3 and 6 cleared (index = lvid - 1). lvid 6 is
            // 2-1, the first gate of chapter 2 as the story test shows, and clearing it opens
            // elite 1-1.
            p.Get<int[]>("score")[1] = p.Get<int[]>("score")[2] = p.Get<int[]>("score")[5] = 1;
        }
        // A new client and login load the changed server state.
        NewClient();
        LogIn("dan", "pw");
        map = OpenMap(Wait(() => MainTable.Instance));
        // The newest level, 2-2, is in chapter 2, open at level 2.
        Assert.Equal(10, map.gateObj[1].lvid);
        Assert.Equal("Chapter 2", map.chapterroot.GetComponentsInChildren<CallChapter>(true)[1].chaptername.text);
        // Back in chapter 1, the elite 1-1 gate now shows state[0], so it is playable, and its
        // popup shows the power cost 8.
        map.chapterroot.GetComponentsInChildren<CallChapter>(true)[0].OnClick();
        Click(map.elitebtn);
        Assert.True(map.gateObj[0].state[0].gameObject.activeSelf);
        Assert.Equal("8", OpenGate(map, 0).power.text);
    }

    [Fact]
    public void AnEliteLevelPastTheDaysBattlesIsNotEntered()
    {
        // Elite 1-1, open once 2-1 is cleared, fought the day's times.
        MainTable main = PastFirstLevel("ned", "ned", sp =>
        {
            // score[5] clears 2-1, which opens elite 1-1. count[6] is elite 1-1's entry (lvid 7),
            // set to the day's limit from the world table.
            sp.Player.Get<int[]>("score")[5] = 1;
            sp.Player.Get<int[]>("count")[6] = game.tables.world.instance_elite_max_battle_count;
        });
        UIFighting map = OpenMap(main);
        map.chapterroot.GetComponentsInChildren<CallChapter>(true)[0].OnClick();
        Click(map.elitebtn);
        PopFightPanel pop = OpenGate(map, 0);
        Click(pop.btnfight);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_no_battle_count"), UIDialog.Instance.labelText.text);
        Assert.Same(pop, PopFightPanel.Instance);
    }

    [Fact]
    public void TheLevelIsNotEnteredWithAnEmptyTeamOrTooLittlePower()
    {
        PopFightPanel pop = OpenGate(OpenMap(Role("fay", 1)), 1);
        lock (game.accounts)
        {
            // The power item is set to 5 after the popup is open, one less than level 2's 6. The
            // dialog text here is compared with a literal, unlike the server refusals that are
            // compared with DataSet.GetErrorString.
            game.accounts["fay"].Package.Get<int[]>("items")[GamePlayer.ITEM_PWOER_ID - 1] = 5;
        }
        Click(pop.btnfight);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal("Not enough power", UIDialog.Instance.labelText.text);
        Assert.Same(pop, PopFightPanel.Instance);
        Click(UIDialog.Instance);
        // A step after the click lets the dialog go, so the next wait sees the new one.
        EngineLoop.Step();

        int entered = Received(GameWorld.MsgType.eMT_c2s_EnterLevel);
        // Emptying the only filled slot leaves no robot. The request is never sent, since the
        // EnterLevel count stays the same, and the server's groups keep the saved first robot, so
        // the empty team is not saved.
        Click(pop.robotset[0]);
        Click(pop.btnfight);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal("No robot in the team", UIDialog.Instance.labelText.text);
        Assert.Same(pop, PopFightPanel.Instance);
        Assert.Equal(entered, Received(GameWorld.MsgType.eMT_c2s_EnterLevel));
        Assert.NotEqual(0, game.accounts["fay"].Player.Get<long[]>("groups")[0]);
    }

    [Fact]
    public void FromTheArenaTheTeamIsSavedAsTheArenaTeam()
    {
        Role("gus", 1);
        // The arena opens the team panel with PopSetGroupPanel.Open(0). The team picked there is
        // saved on the ArenaMember object linked from the player, while slot 1 of groups stays 0.
        UIJJC.Open();
        PopSetGroupPanel pop = Wait(() => PopSetGroupPanel.Open(0));
        long second = GamePlayer.LocalPlayer.Package.cards[1].GetID();
        ((CallRobot)pop.robotObj[1]).OnClick();
        Click(pop.btnback);
        RunUntil(() => PopSetGroupPanel.Instance == null);
        ServerPlayer sp = game.accounts["gus"];
        Assert.Equal(second, sp.Get(sp.Player.Link("ArenaMember")).Get<long[]>("cards")[1]);
        Assert.Equal(0, sp.Player.Get<long[]>("groups")[1]);
    }

    [Fact]
    public void AFinishedGuideIsNotShownAgain()
    {
        // The campaign guide waits for level 2.
        Role("hal", 2);
        UIPanelGuide guide = Wait(() => UIPanelGuide.Instance);
        // Guide 1 has two pages, each advanced by btnnext. After the second page it closes, and
        // guides[0] becomes true for the local player.
        Assert.Equal(1, guide.guide_id);
        Assert.Equal("Tap the campaign button to open the chapter map.", guide.text.text);
        Click(guide.btnnext);
        Assert.Equal("Tap a gate, set your team and tap Fight.", guide.text.text);
        Click(guide.btnnext);
        RunUntil(() => UIPanelGuide.Instance == null);
        Assert.True(GamePlayer.LocalPlayer.guides[0]);

        // A fresh client knows only what the server sends, so ten steps with no guide show that
        // the finished guide was kept.
        NewClient();
        LogIn("hal", "pw");
        Wait(() => MainTable.Instance);
        for (int i = 0; i < 10; i++)
        {
            EngineLoop.Step();
        }
        Assert.Null(UIPanelGuide.Instance);
    }

    [Fact]
    public void TheFirstLevelOfChapterTwoOpensWithItsStory()
    {
        Role("kim", 2);
        lock (game.accounts)
        {
            ServerObject p = game.accounts["kim"].Player;
            p.Get<int[]>("score")[1] = p.Get<int[]>("score")[2] = 1;
            // With levels 2 and 3 cleared, chapter 2 is shown first on the map. Setting guides[0]
            // keeps the campaign guide from showing.
            p.Get<bool[]>("guides")[0] = true;
        }
        NewClient();
        LogIn("kim", "pw");
        UIFighting map = OpenMap(Wait(() => MainTable.Instance));
        Assert.Equal(6, map.gateObj[0].lvid);
        // Entering level 6 shows its two story lines in UIPanelDialog, each closed with a click,
        // before the skill list appears.
        Click(OpenGate(map, 0).btnfight);
        RunUntil(() => UIPanelDialog.Instance != null && UIPanelDialog.Instance.gameObject.activeSelf, 600);
        Assert.Equal("Chapter 2: the drones hold the bridge.", UIPanelDialog.Instance.text.text);
        Click(UIPanelDialog.Instance);
        RunUntil(() => UIPanelDialog.Instance.text.text == "Break through to the other side!");
        Click(UIPanelDialog.Instance);
        RunUntil(() => !UIPanelDialog.Instance.gameObject.activeSelf && UIPanelSkillList.Instance.gameObject.activeSelf);
    }
}
