/*
 * Plays the dungeon features built on the campaign. These are sweeping and resetting campaign and
 * elite levels from PopFightPanel, the activity dungeons of UICarbon with their difficulty panel,
 * the world boss, the relics, the super mirror and the daily reset of battle counts. Each test
 * prepares the server account in the PastFirstLevel delegate (items by ID through SetItem, counts
 * and scores by index). It then opens the screen with a helper and compares diamonds, gold, items
 * and counts on GamePlayer.LocalPlayer after each click. Replies are mostly read through Dialog,
 * which waits for the next dialog, returns its text and closes it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The dungeons: sweeping and resetting a campaign level, the activity dungeons.
/// </summary>
[Collection("EngineLoop")]
public class DungeonTests : ClientTest
{
    /// <summary>
    /// Item IDs start at 1 and the items array at 0, so SetItem(sp, 41, 11) writes items[40]. It
    /// takes no lock, and all its calls in this file are inside PastFirstLevel delegates.
    /// </summary>
    static void SetItem(ServerPlayer sp, int id, int count)
    {
        sp.Package.Get<int[]>("items")[id - 1] = count;
    }

    static string Dialog()
    {
        RunUntil(() => UIDialog.Instance != null);
        string text = UIDialog.Instance.labelText.text;
        // The click closes the dialog and the step lets it go at the end of the frame. The next
        // Dialog call therefore waits for a new dialog, not this one.
        Click(UIDialog.Instance);
        EngineLoop.Step();
        return text;
    }

    /// <summary>
    /// The level popup of a campaign level of the first chapter, from its gate on the campaign map.
    /// </summary>
    static PopFightPanel LevelPopup(MainTable main, int level)
    {
        // A null main means the campaign map is already open. The gate index is level - 1, so
        // level 1 is gateObj[0] of the chapter shown.
        if (main != null)
        {
            Click(main.btns[1]);
        }
        Wait(() => UIFighting.Instance).gateObj[level - 1].OnClick();
        return Wait(() => PopFightPanel.Instance);
    }

    /// <summary>
    /// The activity dungeons' screen from the main screen's button, and a dungeon's difficulty
    /// panel from its row.
    /// </summary>
    static PopChoiceDifficultyPanel Dungeon(MainTable main, int actid)
    {
        // Dungeon 1 opens from btns[0], and every other dungeon from btns[13].
        Click(main.btns[actid == 1 ? 0 : 13]);
        return Row(actid);
    }

    static PopChoiceDifficultyPanel Row(int actid)
    {
        UICarbon carbon = Wait(() => UICarbon.Instance);
        // The first dungeon opens at level 1: its state comes with the others' before the answer.
        RunUntil(() => GamePlayer.LocalPlayer.activity_open_state[0] && !UIWaiting.Instance.gameObject.activeSelf);
        // Single requires exactly one row with that actid, hidden rows included. Three runs let
        // the row's panel open, and popdifpanel is returned even when it stays hidden, as it does
        // for a closed dungeon.
        carbon.father.GetComponentsInChildren<CallCarbon>(true).Single(c => c.actid == actid).OnClick();
        EngineLoop.Run(3);
        return carbon.popdifpanel;
    }

    static UIImageButton SweepButton(PopChoiceDifficultyPanel panel, int difficulty)
    {
        // The sweep button is the child named Saodan of the difficulty's button.
        return panel.difficultybtn[difficulty].transform.Find("Saodan").GetComponent<UIImageButton>();
    }

    [Fact]
    public void ActivityDungeonIsBoughtFoughtAndSwept()
    {
        MainTable main = PastFirstLevel("ada", "ada", sp =>
        {
            sp.Player["level"] = 2;
            // The battle's and the sweep's exp, 40 each, reach level 3 (200).
            sp.Player["exp"] = 120;
            // One item 41 is given, and the single sweep below uses it up.
            SetItem(sp, 41, 1);
        });
        GamePlayer p = GamePlayer.LocalPlayer;
        PopChoiceDifficultyPanel panel = Dungeon(main, 1);
        Assert.True(panel.gameObject.activeSelf);
        EngineLoop.Run(10);
        // Before a first clear the sweep is off and lvlimit[0] is empty, while difficulty 1 stays
        // closed at level 2.
        Assert.False(SweepButton(panel, 0).isEnabled);
        Assert.Equal(string.Empty, panel.lvlimit[0].text);
        Assert.False(panel.difficultybtn[1].isEnabled);

        int diamond = p.diamond;
        // Buying an attempt asks for confirmation, then costs 20 diamonds and counts in
        // activity_buy_count[0].
        Click(panel.btnBuyCount);
        ClickDialog();
        RunUntil(() => p.activity_buy_count[0] == 1);
        Assert.Equal(diamond - 20, p.diamond);

        Click(panel.difficultybtn[0]);
        // The team panel's enter button starts the battle, which counts as one of the day's
        // battles once the map loads.
        Click(Wait(() => PopSetGroupPanel.Instance).btnenter);
        GameMapActivity map = null;
        RunUntil(() => (map = GameMap.Instance as GameMapActivity) != null && UIPanelSkillList.Instance != null && UIPanelSkillList.Instance.gameObject.activeSelf, 600);
        Assert.Equal(1, p.activity_battle_count[0]);
        Idle();
        // There are two enemies, and the shared Fight plays the battle to a win that gives 40 exp.
        Assert.Equal(2, Battlers(map, false).Count);
        Fight(map);
        UIPanelBattleSuccess success = UIPanelBattleSuccess.Instance;
        Assert.True(success.gameObject.activeSelf);
        RunUntil(() => success.exp.text == "[00ff00]+40");

        EngineLoop.Run(40);
        Click(success.btnReturn.transform);
        // Row reopens the same dungeon's panel from the UICarbon screen that the return leads to,
        // and the first clear enables its sweep.
        panel = Row(1);
        UIImageButton sweep = SweepButton(panel, 0);
        RunUntil(() => sweep.isEnabled);
        int exp = p.exp;
        Click(sweep);
        PopQuickBattleGainPanel gain = Wait(() => PopQuickBattleGainPanel.Instance);
        Assert.Equal("X40", gain.sweeplist.rewardsexp.text);
        RunUntil(() => p.Package.ItemNumber(41) == 0);
        // Exp was 160 before the sweep (120 + 40 from the battle). Adding 40 gives 200, level 3's
        // threshold, which is taken off, so exp ends at 0 and the player reaches level 3.
        Assert.Equal(exp + 40 - 200, p.exp);
        Assert.Equal(3, p.level);
        // The sweep also counts as the day's second battle, and the ticket label then reads X 0.
        Assert.Equal(2, p.activity_battle_count[0]);
        Assert.Equal("X 0", panel.transform.Find("Saodangquan/QuickAttack/Label").GetComponent<UILabel>().text);

        // Opened again, the dungeon's difficulties of level 3 are open.
        Click(gain.btnback);
        Click(panel.backbtn);
        panel = Row(1);
        Assert.All(panel.difficultybtn, b => Assert.True(b.isEnabled));
    }

    [Fact]
    public void ClosedDungeonSpentAttemptsAndMissingDiamondsAreRefused()
    {
        MainTable main = PastFirstLevel("bea", "bea", sp =>
        {
            sp.Player["level"] = 2;
            sp.Player.Get<int[]>("activity_battle_count")[0] = GamePlayer.ACTIVITY_MAX_BATTLE_COUNT;
            // Battles are spent up to ACTIVITY_MAX_BATTLE_COUNT, and 19 diamonds is one short of
            // the 20 an attempt costs in the test above.
            SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, 19);
        });
        GamePlayer p = GamePlayer.LocalPlayer;
        // The second dungeon opens at level 3.
        PopChoiceDifficultyPanel panel = Dungeon(main, 2);
        // The closed dungeon's panel stays hidden, only the ui_act_not_open dialog shows, and
        // activity_open_state[1] is false.
        Assert.False(panel.gameObject.activeSelf);
        Assert.Equal(DataSet.text("ui_act_not_open"), Dialog());
        Assert.False(p.activity_open_state[1]);

        Click(UICarbon.Instance.btnback);
        panel = Dungeon(Wait(() => MainTable.Instance), 1);
        Click(panel.difficultybtn[0]);
        Click(Wait(() => PopSetGroupPanel.Instance).btnenter);
        // With no battles left, entering is refused with error_no_battle_count and no map loads.
        Assert.Equal(DataSet.GetErrorString("error_no_battle_count"), Dialog());
        Assert.Null(GameMap.Instance);

        Click(panel.btnBuyCount);
        ClickDialog();
        // Buying with 19 diamonds is refused after the confirmation, and the buy count and
        // diamonds stay as they were.
        Assert.Equal(DataSet.GetErrorString("error_not_enough_diamond"), Dialog());
        Assert.Equal(0, p.activity_buy_count[0]);
        Assert.Equal(19, p.diamond);
    }

    [Fact]
    public void EachDungeonAndDifficultyOpensAtTheLevelTheCampaignsExpReaches()
    {
        // The exp of each campaign level in data, cleared once.
        PastFirstLevel("ivy", "ivy", sp => BattleRequests.GainExp(game.tables, sp,
            Enumerable.Range(1, game.tables.Count("config_level")).Sum(id => DungeonRequests.Keys(game.tables, "config_level", id).Int("exp"))));
        foreach (int actid in new[] { 1, 2 })
        {
            // Both dungeons must show their panel with every difficulty enabled. Each then closes
            // back to the main screen before the next is opened.
            PopChoiceDifficultyPanel panel = Dungeon(Wait(() => MainTable.Instance), actid);
            Assert.True(panel.gameObject.activeSelf);
            Assert.All(panel.difficultybtn, b => Assert.True(b.isEnabled));
            Click(panel.backbtn);
            Click(UICarbon.Instance.btnback);
        }
    }

    [Fact]
    public void WorldBossIsAttackedBuffedAndResetAndRanksTheDamage()
    {
        // Another player strikes first: the boss and its rank are the server's, shared.
        UIWorldBoss boss = Boss(PastFirstLevel("dan", "dan"));
        // A fresh boss has 5000 hp and no rank rows. This first player's attack does 60, as the
        // 4940/5000 seen below shows.
        RunUntil(() => boss.bosshp.text == "5000/5000");
        Assert.Empty(boss.father.GetComponentsInChildren<CallBossDamageRank>(true));
        Click(boss.btnattack);
        Dialog();
        // NewClient drops this client, so the second role logs in and sees the same boss.
        NewClient();

        MainTable main = PastFirstLevel("cal", "cal", sp => SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, 100));
        GamePlayer p = GamePlayer.LocalPlayer;
        int gold = p.gold;
        boss = Boss(main);
        RunUntil(() => boss.bosshp.text == "4940/5000");
        Assert.Equal("dan", boss.father.GetComponentsInChildren<CallBossDamageRank>(true).Single().name.text);

        // Robot 1 at level 1: attack 60, 66 with a buff.
        Click(boss.btnbuff);
        // The buff shows +10% and costs 10 diamonds (100 to 90).
        RunUntil(() => boss.mybuff.text == "+10%");
        Assert.Equal(90, p.diamond);
        Click(boss.btnattack);
        // The attack's 6 gold is reported through the ui_boss_gold text and added to the player's
        // gold. Hp falls by 66: 4940 - 66 = 4874.
        Assert.Equal(string.Format(DataSet.text("ui_boss_gold"), 6), Dialog());
        RunUntil(() => boss.bosshp.text == "4874/5000");
        Assert.Equal("66", boss.mydamage.text);
        Assert.Equal("1", boss.myrank.text);
        // The cooldown label starts between 55 and 60, which allows for time passing before it is
        // read.
        Assert.InRange(int.Parse(boss.mycd.text), 55, 60);
        Assert.Equal(gold + 6, p.gold);
        // Ordered by index, the rank rows put the second player (66) ahead of the first (60).
        CallBossDamageRank[] rows = boss.father.GetComponentsInChildren<CallBossDamageRank>(true).OrderBy(r => r.index).ToArray();
        Assert.Equal(new[] { "cal", "dan" }, rows.Select(r => r.name.text));
        Assert.Equal(new[] { "66", "60" }, rows.Select(r => r.damage.text));

        Click(boss.btnattack);
        // A second attack during the cooldown is refused with error_boss_cd, and resetting the
        // cooldown costs 5 diamonds (90 to 85).
        Assert.Equal(DataSet.GetErrorString("error_boss_cd"), Dialog());
        Click(boss.btnresetcd);
        RunUntil(() => boss.mycd.text == "0");
        Assert.Equal(85, p.diamond);
        // Auto attack costs 50 diamonds (85 to 35) and attacks at once: 4874 - 66 = 4808, for
        // total damage of 132 = 66 × 2.
        Click(boss.btnauto);
        RunUntil(() => boss.bosshp.text == "4808/5000");
        Assert.Equal(35, p.diamond);
        Assert.Equal("132", boss.mydamage.text);
        // With auto on, another cooldown reset is followed by one more attack: 4808 - 66 = 4742.
        Click(boss.btnresetcd);
        RunUntil(() => boss.bosshp.text == "4742/5000");
    }

    static UIWorldBoss Boss(MainTable main)
    {
        // The main screen's boss button, which it shows when P 49 says the boss is up.
        main.worldbossbtn.gameObject.SetActive(false);
        // The button is hidden first, so the wait sees it shown by the reply to CheckNewInfo and
        // not left over from before.
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_CheckNewInfo, null);
        RunUntil(() => main.worldbossbtn.gameObject.activeSelf);
        Click(main.worldbossbtn);
        return Wait(() => UIWorldBoss.Instance);
    }

    [Fact]
    public void RelicsAreFoughtForKeysThenResetAndSwept()
    {
        PastFirstLevel("eve", "eve", sp =>
        {
            // Two keys (ITEM_ID_YS) and 100 diamonds are given.
            SetItem(sp, GamePlayer.ITEM_ID_YS, 2);
            SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, 100);
        });
        GamePlayer p = GamePlayer.LocalPlayer;
        int gold = p.gold;
        // The main screen's button opens them at level 24 (MainScreenTests); the screen itself.
        MainTable.Close();
        UIRelics relics = Wait(() => UIRelics.Open());
        // Each relic line shows its number, its state and its enemies; relic 3 has a Guard.
        Assert.Equal("1 Not cleared: Drone, Drone", relics.levels[0].text);
        Assert.Equal("3 Not cleared: Guard", relics.levels[2].text);

        // A won fight spends one key (2 to 1) and marks relic 1 cleared.
        Click(relics.btnfight);
        Assert.Equal("Victory", Dialog());
        Assert.Equal("1 Cleared: Drone, Drone", relics.levels[0].text);
        Assert.Equal("1/100", relics.keys.text);
        Assert.True(relics.btnbadge.gameObject.activeSelf);
        // btnbadge, shown after a clear, opens the gain panel with X30 gold. The player's gold
        // ends 80 above the start, and one item 12 is added.
        Click(relics.btnbadge);
        PopQuickBattleGainPanel gain = Wait(() => PopQuickBattleGainPanel.Instance);
        Assert.Equal("X30", gain.sweeplist.rewardsgold.text);
        RunUntil(() => p.gold == gold + 80);
        Assert.Equal(1, p.Package.ItemNumber(12));
        Click(gain.btnback);

        // The second key wins relic 2. With no key left, the next fight is refused with
        // error_not_enough_key.
        Click(relics.btnfight);
        Assert.Equal("Victory", Dialog());
        Click(relics.btnfight);
        Assert.Equal(DataSet.GetErrorString("error_not_enough_key"), Dialog());
        // Buying keys takes them from 0 to 5 for 10 diamonds.
        Click(relics.btnbuykey);
        RunUntil(() => relics.keys.text == "5/100");
        Assert.Equal(90, p.diamond);
        // The guard outmatches the robot: a key spent, nothing cleared.
        Click(relics.btnfight);
        Assert.Equal("Defeat", Dialog());
        // wk_state holds 1 for each cleared relic: relics 1 and 2 stay cleared and 3 does not,
        // while the keys drop from 5 to 4.
        Assert.Equal(new[] { 1, 1, 0 }, p.wk_state);
        Assert.Equal("4/100", relics.keys.text);

        // The reset costs 20 diamonds (90 to 70) and sets wk_state back to all 0.
        Click(relics.btnreset);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(new[] { 0, 0, 0 }, p.wk_state);
        Assert.Equal(70, p.diamond);
        int before = p.gold;
        // The sweep clears relics 1 and 2 again, the ones cleared before, for 130 gold, and leaves
        // relic 3 uncleared.
        Click(relics.btnsweep);
        gain = Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => p.gold == before + 130);
        Assert.Equal(new[] { 1, 1, 0 }, p.wk_state);
        Assert.Equal("2 Cleared: Drone, Drone", relics.levels[1].text);
    }

    [Fact]
    public void RelicsSweepShowsItsGoldAsTheGold()
    {
        // The first two relics cleared before, then reset.
        PastFirstLevel("ole", "ole", sp => sp.Player.Get<int[]>("wk_count")[0] = sp.Player.Get<int[]>("wk_count")[1] = 1);
        MainTable.Close();
        UIRelics relics = Wait(() => UIRelics.Open());
        Click(relics.btnsweep);
        PopQuickBattleGainPanel gain = Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => gain.sweeplist.rewardsgold.text == "X130");
        // Their drops, item 12 each: the only prop.
        Assert.Equal(new[] { 12 }, gain.sweeplist.father1.GetComponentsInChildren<CallProps>(true).Select(c => c.index));
    }

    /// <summary>
    /// The super mirror of a role owning a super robot (type 1, mirror level 1).
    /// </summary>
    UISuperMirrorPanel Mirror(string account, int diamonds, System.Action<ServerPlayer> set = null)
    {
        PastFirstLevel(account, account, sp =>
        {
            // set runs before the super robot is added, so a test can change the account first;
            // the no-battles test uses it to set battle_left_count to 0.
            set?.Invoke(sp);
            ServerObject card = game.builder.Card(sp, 5);
            sp.Package["cards"] = new long[] { sp.Package.Get<long[]>("cards")[0], card.id };
            // The super robot fights first, with its own skills.
            sp.Player["groups"] = new long[] { card.id, sp.Package.Get<long[]>("cards")[0], 0, 0, 0, 0 };
            // One item 41 is given for the mirror test's single sweep, and diamonds as the caller
            // passes them.
            SetItem(sp, 41, 1);
            SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, diamonds);
        });
        // The main screen's button opens it at level 26; the screen itself.
        MainTable.Close();
        UISuperMirrorPanel mirror = Wait(() => UISuperMirrorPanel.Open());
        mirror.father.GetComponentInChildren<CallSuperIcon>().gameObject.SendMessage("OnClick");
        return mirror;
    }

    [Fact]
    public void SuperMirrorIsBlessedBoughtFoughtAndSwept()
    {
        UISuperMirrorPanel mirror = Mirror("fin", 100);
        GameMirrorSystem ms = GamePlayer.LocalPlayer.mirrorSystem;
        // The player starts with three battles left. The fight button is on, the quick battle
        // (SaoDangBtn) is off until blessing, and drops[0] is shown.
        Assert.Equal(3, ms.battle_left_count);
        Assert.True(mirror.fightbtn.isEnabled);
        Assert.False(mirror.SaoDangBtn.isEnabled);
        Assert.True(mirror.drops[0].gameObject.activeSelf);

        Click(mirror.blessbtn);
        Assert.True(mirror.popblesspanel.gameObject.activeSelf);
        // The slider at its left end: the first bless level.
        mirror.popblesspanel.bar.value = 0;
        EngineLoop.Run(2);
        // Blessing at the first level costs 10 diamonds (100 to 90) and sets bless_level to 1.
        Click(mirror.popblesspanel.confirmbtn);
        Assert.Equal(DataSet.text("ui_bless_success"), Dialog());
        Assert.Equal(1, ms.bless_level);
        Assert.Equal(90, GamePlayer.LocalPlayer.diamond);
        // The bless level allows the quick battle.
        Assert.True(mirror.SaoDangBtn.isEnabled);

        // After the confirm dialog, buying a battle costs 10 more diamonds (90 to 80) and raises
        // the count from 3 to 4.
        Click(mirror.buybtn);
        ClickDialog();
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(4, ms.battle_left_count);
        Assert.Equal(80, GamePlayer.LocalPlayer.diamond);

        Click(mirror.fightbtn);
        Click(Wait(() => PopSetGroupPanel.Instance).btnenter);
        GameMapMirrorLevel map = null;
        RunUntil(() => (map = GameMap.Instance as GameMapMirrorLevel) != null && UIPanelSkillList.Instance != null && UIPanelSkillList.Instance.gameObject.activeSelf, 600);
        // Entering the battle spends one, from 4 to 3, and the win drops one item 12.
        Assert.Equal(3, ms.battle_left_count);
        Idle();
        Assert.Equal(2, Battlers(map, false).Count);
        Fight(map);
        UIPanelBattleSuccess success = UIPanelBattleSuccess.Instance;
        Assert.True(success.gameObject.activeSelf);
        RunUntil(() => GamePlayer.LocalPlayer.Package.ItemNumber(12) == 1);
        EngineLoop.Run(40);
        Click(success.btnReturn.transform);

        mirror = Wait(() => UISuperMirrorPanel.Instance);
        mirror.father.GetComponentInChildren<CallSuperIcon>().gameObject.SendMessage("OnClick");
        Assert.True(mirror.SaoDangBtn.isEnabled);
        // The quick battle also goes through the team panel. It gives a second item 12, uses the
        // item 41, spends a battle (3 to 2) and closes the team panel.
        Click(mirror.SaoDangBtn);
        Click(Wait(() => PopSetGroupPanel.Instance).btnenter);
        Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => GamePlayer.LocalPlayer.Package.ItemNumber(12) == 2);
        Assert.Equal(0, GamePlayer.LocalPlayer.Package.ItemNumber(41));
        Assert.Equal(2, ms.battle_left_count);
        Assert.Null(PopSetGroupPanel.Instance);
    }

    [Fact]
    public void SuperMirrorWithNoBattlesLeftFightsOnceOneIsBought()
    {
        UISuperMirrorPanel mirror = Mirror("nia", 100, sp => sp.Get(sp.Player.Link("MirrorSystem"))["battle_left_count"] = 0);
        // With battle_left_count at 0 the fight button is off, and one bought battle turns it on.
        Assert.False(mirror.fightbtn.isEnabled);
        Click(mirror.buybtn);
        ClickDialog();
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(1, GamePlayer.LocalPlayer.mirrorSystem.battle_left_count);
        Assert.True(mirror.fightbtn.isEnabled);
    }

    [Fact]
    public void ANewDayGivesTheDaysBattlesBack()
    {
        MainTable main = PastFirstLevel("gus", "gus", sp =>
        {
            sp.Player["level"] = 5;
            // Only the player's dungeon day is set back, with the battles spent, 2 bought and no
            // mirror battles left. Right after login the client still shows the bought count.
            sp.Player["dungeon_day"] = "2000-01-01";
            sp.Player.Get<int[]>("activity_battle_count")[0] = GamePlayer.ACTIVITY_MAX_BATTLE_COUNT;
            sp.Player.Get<int[]>("activity_buy_count")[0] = 2;
            sp.Get(sp.Player.Link("MirrorSystem"))["battle_left_count"] = 0;
        });
        Assert.Equal(2, GamePlayer.LocalPlayer.activity_buy_count[0]);
        // Opening the dungeon screen brings the day's counts back: battles and buys go to 0 and
        // mirror battles to 3.
        Dungeon(main, 1);
        Assert.Equal(0, GamePlayer.LocalPlayer.activity_battle_count[0]);
        Assert.Equal(0, GamePlayer.LocalPlayer.activity_buy_count[0]);
        Assert.Equal(3, GamePlayer.LocalPlayer.mirrorSystem.battle_left_count);
    }

    [Fact]
    public void ClearedLevelIsSweptOnceAndTenTimesThenReset()
    {
        // Eleven tickets (item 41) and 100 power allow one sweep and then ten.
        MainTable main = PastFirstLevel("sam", "sam", sp => { SetItem(sp, 41, 11); SetItem(sp, GamePlayer.ITEM_PWOER_ID, 100); });
        GamePlayer p = GamePlayer.LocalPlayer;
        int gold = p.Package.items[0];
        PopFightPanel panel = LevelPopup(main, 1);

        // One sweep uses a ticket and gives the level's 100 gold. It sets level 1's count[0] to 1
        // and lifts the player to level 2.
        Click(panel.btnsweep);
        PopQuickBattleGainPanel gain = Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => p.Package.ItemNumber(41) == 10);
        Assert.Equal("X100", gain.sweeplist.rewardsgold.text);
        Assert.Equal(gold + 100, p.Package.items[0]);
        // The level's 6, then 5 for the level its exp gained.
        Assert.Equal(99, p.power);
        Assert.Equal(2, p.level);
        Assert.Equal(1, p.count[0]);
        Click(gain.btnback);

        // Ten sweeps list ten result rows and use the last ten tickets. That makes 11 × 100 = 1100
        // gold in all since the start, with count[0] at 11.
        Click(panel.btnsweep10);
        gain = Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => gain.father.transform.childCount == 10);
        Assert.Equal(0, p.Package.ItemNumber(41));
        Assert.Equal(gold + 1100, p.Package.items[0]);
        Assert.Equal(11, p.count[0]);
        Click(gain.btnback);

        Click(panel.btnsweep);
        // With no ticket left, the sweep is refused with error_not_enough_sweep_ticket and no gain
        // panel opens.
        Assert.Equal(DataSet.GetErrorString("error_not_enough_sweep_ticket"), Dialog());
        Assert.Equal(0, PopQuickBattleGainPanel.Instance == null ? 0 : 1);

        int diamond = p.diamond;
        // The reset costs 10 diamonds, sets count[0] back to 0 and counts once in
        // level_reset_count[0].
        Click(panel.btnreset);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(diamond - 10, p.diamond);
        Assert.Equal(0, p.count[0]);
        Assert.Equal(1, p.level_reset_count[0]);
    }

    [Fact]
    public void SweepNeedsThreeStarsAndPowerAndResetNeedsDiamonds()
    {
        MainTable main = PastFirstLevel("tia", "tia", sp =>
        {
            SetItem(sp, 41, 5);
            SetItem(sp, GamePlayer.ITEM_PWOER_ID, 3);
            SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, 5);
            // score[1] = 2 gives level 2 two stars. 3 power is short of level 1's 6, and 5
            // diamonds is short of the reset's 10.
            sp.Player.Get<int[]>("score")[1] = 2;
        });
        PopFightPanel panel = LevelPopup(main, 2);
        Click(panel.btnsweep);
        Assert.Equal(DataSet.GetErrorString("error_level_not_three_star"), Dialog());
        // The popup is closed, and a step lets it go before level 1's popup is opened from the
        // map, which is still showing.
        PopFightPanel.Close();
        EngineLoop.Step();
        panel = LevelPopup(null, 1);
        Click(panel.btnsweep);
        // Level 1 has three stars but is refused for power, and its reset is refused for diamonds;
        // tickets and diamonds stay as they were.
        Assert.Equal(DataSet.GetErrorString("error_not_enough_power"), Dialog());
        Click(panel.btnreset);
        Assert.Equal(DataSet.GetErrorString("error_not_enough_diamond"), Dialog());
        Assert.Equal(5, GamePlayer.LocalPlayer.Package.ItemNumber(41));
        Assert.Equal(5, GamePlayer.LocalPlayer.diamond);
    }

    [Fact]
    public void EliteLevelSweepsThreeTimesUpToItsDailyBattlesThenAResetGivesThemBack()
    {
        MainTable main = PastFirstLevel("hal", "hal", sp =>
        {
            sp.Player["level"] = 2;
            int[] score = sp.Player.Get<int[]>("score");
            score[1] = score[2] = score[5] = 1;
            // score index 6 is elite 1-1 (lvid 7), given three stars and opened by score[5].
            // count[6] = 1 means one battle was fought today.
            score[6] = 3;
            sp.Player.Get<int[]>("count")[6] = 1;
            SetItem(sp, 41, 10);
            SetItem(sp, GamePlayer.ITEM_PWOER_ID, 60);
        });
        GamePlayer p = GamePlayer.LocalPlayer;
        Click(main.btns[1]);
        UIFighting map = Wait(() => UIFighting.Instance);
        map.chapterroot.GetComponentsInChildren<CallChapter>(true)[0].OnClick();
        Click(map.elitebtn);
        Assert.Equal(7, map.gateObj[0].lvid);
        PopFightPanel panel = LevelPopup(null, 1);

        // Three battles a day (world.instance_elite_max_battle_count), one already fought.
        Click(panel.btnsweep10);
        // Ten sweeps stop at the day's third battle: two run, then error_no_battle_count shows.
        // count[6] reaches 3, the panel lists two rows and tickets go from 10 to 8.
        Assert.Equal(DataSet.GetErrorString("error_no_battle_count"), Dialog());
        RunUntil(() => p.count[6] == 3);
        Assert.Equal(2, PopQuickBattleGainPanel.Instance.father.transform.childCount);
        Assert.Equal(8, p.Package.ItemNumber(41));
        PopQuickBattleGainPanel.Close();

        // The reset gives the day's battles back (count[6] to 0), so one more sweep runs, leaving
        // the count at 1 and 7 tickets.
        Click(panel.btnreset);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(0, p.count[6]);
        Click(panel.btnsweep);
        Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => p.count[6] == 1);
        Assert.Equal(7, p.Package.ItemNumber(41));
    }
}
