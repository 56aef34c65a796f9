using System;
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
    /// A role past the first level (three stars), with the server's state set as given, logged in
    /// again on the main screen.
    /// </summary>
    MainTable Role(string account, Action<ServerPlayer> set)
    {
        NewRole(account, account);
        lock (game.accounts)
        {
            game.accounts[account].Player.Get<int[]>("score")[0] = 3;
            set(game.accounts[account]);
        }
        NewClient();
        LogIn(account, "pw");
        return Wait(() => MainTable.Instance);
    }

    static void SetItem(ServerPlayer sp, int id, int count)
    {
        sp.Package.Get<int[]>("items")[id - 1] = count;
    }

    static string Dialog()
    {
        RunUntil(() => UIDialog.Instance != null, 60);
        string text = UIDialog.Instance.labelText.text;
        Click(UIDialog.Instance);
        EngineLoop.Step();
        return text;
    }

    /// <summary>
    /// The level popup of a campaign level, as its gate on the campaign map opens it.
    /// </summary>
    static PopFightPanel LevelPopup(MainTable main, int level)
    {
        Click(main.btns[1]);
        Wait(() => UIFighting.Instance).Selectgateid = level;
        PopFightPanel.Open();
        return Wait(() => PopFightPanel.Instance);
    }

    [Fact]
    public void ClearedLevelIsSweptOnceAndTenTimesThenReset()
    {
        MainTable main = Role("sam", sp => { SetItem(sp, 41, 11); SetItem(sp, GamePlayer.ITEM_PWOER_ID, 100); });
        GamePlayer p = GamePlayer.LocalPlayer;
        int gold = p.Package.items[0];
        PopFightPanel panel = LevelPopup(main, 1);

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

        Click(panel.btnsweep10);
        gain = Wait(() => PopQuickBattleGainPanel.Instance);
        RunUntil(() => gain.father.transform.childCount == 10);
        Assert.Equal(0, p.Package.ItemNumber(41));
        Assert.Equal(gold + 1100, p.Package.items[0]);
        Assert.Equal(11, p.count[0]);
        Click(gain.btnback);

        Click(panel.btnsweep);
        Assert.Equal("error_not_enough_sweep_ticket", Dialog());
        Assert.Equal(0, PopQuickBattleGainPanel.Instance == null ? 0 : 1);

        int diamond = p.diamond;
        Click(panel.btnreset);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(diamond - 10, p.diamond);
        Assert.Equal(0, p.count[0]);
        Assert.Equal(1, p.level_reset_count[0]);
    }

    [Fact]
    public void SweepNeedsThreeStarsAndPowerAndResetNeedsDiamonds()
    {
        MainTable main = Role("tia", sp =>
        {
            SetItem(sp, 41, 5);
            SetItem(sp, GamePlayer.ITEM_PWOER_ID, 3);
            SetItem(sp, GamePlayer.ITEM_DIAMOND_ID, 5);
            sp.Player.Get<int[]>("score")[1] = 2;
        });
        PopFightPanel panel = LevelPopup(main, 2);
        Click(panel.btnsweep);
        Assert.Equal("error_level_not_three_star", Dialog());
        PopFightPanel.Close();
        UIFighting.Instance.Selectgateid = 1;
        panel = Wait(() => PopFightPanel.Open());
        Click(panel.btnsweep);
        Assert.Equal("error_not_enough_power", Dialog());
        Click(panel.btnreset);
        Assert.Equal("error_not_enough_diamond", Dialog());
        Assert.Equal(5, GamePlayer.LocalPlayer.Package.ItemNumber(41));
        Assert.Equal(5, GamePlayer.LocalPlayer.diamond);
    }
}
