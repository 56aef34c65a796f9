/*
 * Exercises reward features through the client's panels against the server, checking the panels'
 * labels and the server's account records. Each test sets up a role past the first level, opens a
 * panel from the main screen, clicks, and steps frames until the server's reply shows. Some tests
 * change server records or tables under lock (game.accounts) or replace a server reply with
 * game.On to force refusals or badges. Account reads a ServerPlayer, SendAndWait waits on ordered
 * replies, and OpenTasks and OpenWheel open their panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tasks, welfare, share, lucky draw, lucky wheel, holiday event and sign-in (J18-J22, J41, J42).
/// </summary>
[Collection("EngineLoop")]
public class RewardTests : ClientTest
{
    ServerPlayer Account(string account)
    {
        // Locks only for the lookup; the returned record is read afterwards, and tests that write
        // to it lock again.
        lock (game.accounts)
        {
            return game.accounts[account];
        }
    }

    /// <summary>
    /// Sends a request as the game does, then a task list, and waits for that list's reply: the
    /// server answers in order, so the first request's answer has arrived.
    /// </summary>
    void SendAndWait(long id, int type, object body)
    {
        // Clearing the rows first means Count > 0 can only come from the reply to the task list
        // sent after the request.
        int before = TaskPanel.Instance.TaskObj.Count;
        TaskPanel.Instance.TaskObj.Clear();
        Client.Instance.SendMessage(id, type, body);
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, new GamePlayer.Msg_c2s_GetTaskList());
        RunUntil(() => TaskPanel.Instance.TaskObj.Count > 0);
    }

    TaskPanel OpenTasks(string account)
    {
        MainTable main = PastFirstLevel(account, account);
        // The news have come when the sign-in badge, flagged off, is hidden.
        RunUntil(() => !main.daysignmark.gameObject.activeSelf);
        // btns[8] opens the tasks. The panel is ready once tasklist[4] is set and rows are listed,
        // and one frame then passes.
        Assert.True(main.taskmark.gameObject.activeSelf);
        Click(main.btns[8]);
        TaskPanel panel = Wait(() => TaskPanel.Instance);
        RunUntil(() => panel.tasklist[4] != null && panel.TaskObj.Count > 0);
        EngineLoop.Step();
        return panel;
    }

    [Fact]
    public void TasksCountTheLevelPassedAndAClaimGivesTheReward()
    {
        TaskPanel panel = OpenTasks("tina");
        CallTask pass = panel.TaskObj.Find(t => t.taskData.id == 1);
        Assert.Equal("Pass a level", pass.rewardname.text);
        // Task 1 is done and task 2 is not; the badge shows on the first tab only.
        Assert.Equal("1/1", pass.progress.text);
        Assert.Equal("0/1", panel.TaskObj.Find(t => t.taskData.id == 2).progress.text);
        Assert.True(panel.canbemark[0].activeSelf);
        Assert.False(panel.canbemark[1].activeSelf);

        Click(panel.leveltaskbtn);
        RunUntil(() => panel.TaskObj.Count > 0 && panel.TaskObj[0].taskData.id == 3);
        // The level tab lists task 3 first, half done.
        Assert.Equal("1/2", panel.TaskObj[0].progress.text);

        Click(panel.dailytaskbtn);
        RunUntil(() => panel.TaskObj.Count > 0 && panel.TaskObj[0].taskData.id == 1);
        EngineLoop.Step();
        int gold = GamePlayer.LocalPlayer.gold;
        Click(panel.TaskObj[0].GetAwardBtn);
        // The claim adds 1000 gold and 20 exp and drops task 1, leaving task 2 as the only row,
        // and the first badge goes away.
        RunUntil(() => GamePlayer.LocalPlayer.gold == gold + 1000 && panel.TaskObj.Count == 1);
        Assert.Equal(2, panel.TaskObj[0].taskData.id);
        Assert.Equal((gold + 1000).ToString(), panel.gold.text);
        Assert.Equal(20, GamePlayer.LocalPlayer.exp);
        Assert.False(panel.canbemark[0].activeSelf);

        // A task not done leads to where it is done.
        Assert.Equal(DataSet.text("ui_goto"), panel.TaskObj[0].GetAwardBtn.transform.Find("Label").GetComponent<UILabel>().text);
        EngineLoop.Step();
        // An unfinished task's button leads away: the task panel closes and GainCardPanel opens.
        Click(panel.TaskObj[0].GetAwardBtn);
        Assert.Null(TaskPanel.Instance);
        Assert.NotNull(GainCardPanel.Instance);
    }

    [Fact]
    public void ATaskNotDoneOrClaimedGivesNothing()
    {
        TaskPanel panel = OpenTasks("tom");
        ServerPlayer sp = Account("tom");
        int diamonds = sp.Item(GamePlayer.ITEM_DIAMOND_ID);
        GamePlayer.Msg_c2s_GetTaskReward claim = new GamePlayer.Msg_c2s_GetTaskReward();
        claim.taskId = 2;
        // Task 2 is not done, so the claim leaves diamonds unchanged.
        SendAndWait(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, claim);
        Assert.Equal(diamonds, sp.Item(GamePlayer.ITEM_DIAMOND_ID));

        int gold = sp.Item(GamePlayer.ITEM_GOLD_ID);
        claim.taskId = 1;
        SendAndWait(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, claim);
        // Task 1 claimed twice gives its 1000 gold once.
        SendAndWait(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, claim);
        Assert.Equal(gold + 1000, sp.Item(GamePlayer.ITEM_GOLD_ID));
    }

    [Fact]
    public void LuckyDrawTakesDiamondsGivesAnItemAndLogsIt()
    {
        MainTable main = PastFirstLevel("lucy", "Lucy");
        Click(main.ChouJiang);
        UILuckyPrizePanel panel = Wait(() => UILuckyPrizePanel.Instance);
        // The jackpot label reading 0 shows the draw info has come.
        RunUntil(() => panel.superegg_diamond.text == "0");
        Assert.Equal("[00ff00]50", panel.price[0].text);
        Assert.Equal("900", panel.price[1].text);
        int diamonds = GamePlayer.LocalPlayer.diamond;

        Click(panel.buyone);
        RunUntil(() => panel.luckierlogs.text.StartsWith("Lucy "), 200);
        ServerPlayer sp = Account("lucy");
        // got is diamonds now minus the balance after the 50 price. Example: 1000 before and 1000
        // after makes got 50, a diamond win that empties the jackpot. No diamonds won makes got 0,
        // and the jackpot holds 50.
        int got = sp.Item(GamePlayer.ITEM_DIAMOND_ID) - (diamonds - 50);
        // A draw of diamonds wins the jackpot, which then holds nothing.
        Assert.Equal(got > 0 ? "0" : "50", panel.superegg_diamond.text);
        Assert.Equal(1, GamePlayer.LocalPlayer.onsale_choujiang_count_today);
        // One discounted draw is used today, so the price shows 100.
        Assert.Equal("100", panel.price[0].text);

        Click(panel.mybuylog);
        // With one draw made, the player's own log matches the lucky log.
        RunUntil(() => panel.mylogspanel.gameObject.activeSelf && panel.mylogspanel.logs.text == panel.luckierlogs.text);

        // The rules show from their button until a tap on them.
        Assert.False(panel.rulepanel.gameObject.activeSelf);
        Click(panel.rulebtn);
        Assert.True(panel.rulepanel.gameObject.activeSelf);
        // Sending OnClick to the rules panel acts as a tap on it.
        panel.rulepanel.gameObject.SendMessage("OnClick");
        Assert.False(panel.rulepanel.gameObject.activeSelf);
    }

    [Fact]
    public void LuckyDrawRefusesShortDiamondsAndAnEventOver()
    {
        MainTable main = PastFirstLevel("luke", "Luke");
        Click(main.ChouJiang);
        UILuckyPrizePanel panel = Wait(() => UILuckyPrizePanel.Instance);
        RunUntil(() => panel.superegg_diamond.text == "0");
        ServerPlayer sp = Account("luke");
        lock (game.accounts)
        {
            sp.Package.Get<int[]>("items")[GamePlayer.ITEM_DIAMOND_ID - 1] = 40;
        }
        Click(panel.buyone);
        // 40 diamonds is below the 50 price. The refusal shows as a second info request, and the
        // balance stays 40.
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_GetLuckyChouJiangInfo) == 2, 200);
        Assert.Equal(40, sp.Item(GamePlayer.ITEM_DIAMOND_ID));

        lock (game.accounts)
        {
            sp.Package.Get<int[]>("items")[GamePlayer.ITEM_DIAMOND_ID - 1] = 1000;
            // The event's end time is moved into the past, so the draw is refused, diamonds stay,
            // and no log appears.
            game.tables.world.luckyprize_end_time = "2020-01-01";
        }
        Click(panel.buyone);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_GetLuckyChouJiangInfo) == 3, 200);
        Assert.Equal(1000, sp.Item(GamePlayer.ITEM_DIAMOND_ID));
        Assert.Equal(string.Empty, panel.luckierlogs.text);
    }

    UIWheelsPrizePanel OpenWheel(string account)
    {
        MainTable main = PastFirstLevel(account, account);
        // The wheel is reached through the NewReward button, once the main screen shows it.
        RunUntil(() => main.NewReward.activeSelf);
        Click(main.NewReward.transform);
        return Wait(() => UIWheelsPrizePanel.Instance);
    }

    [Fact]
    public void WheelTurnWinsACellAndNextTurnsCostCoupons()
    {
        UIWheelsPrizePanel panel = OpenWheel("wendy");
        Assert.Equal("本次免费", panel.ChouquNeed.text);
        // No turns used of 15, and one cell per prize.
        Assert.Equal("0/15", panel.TimesLabel.text);
        Assert.Equal(15, panel.prizepanel.transform.childCount);

        // Copied so the prize can be compared with the counts from before the turn.
        int[] items = (int[])GamePlayer.LocalPlayer.Package.items.Clone();
        Click(panel.GETBtn);
        RunUntil(() => panel.TimesLabel.text == "1/15");
        Assert.Equal("1", panel.ChouquNeed.text);
        // The server records the cell won in zhuanpan_reward_record[0], counted from 1, so cell
        // and config are read at won - 1.
        int won = Account("wendy").Player.Get<int[]>("zhuanpan_reward_record")[0];
        // The lights run round the wheel and stop on the cell won, which is then marked.
        GameObject cell = panel.prizepanel.transform.GetChild(won - 1).gameObject;
        RunUntil(() => cell.transform.Find("BeGet").gameObject.activeSelf, 600);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<UIPanelGetItem>());
        config_turn prize = DataSet.GetchoukaPic(won - 1);
        // A card prize arrives as cards[1]; an item prize raises that item's count by its number.
        if (prize.cardId != 0)
        {
            Assert.Equal(prize.cardId, GamePlayer.LocalPlayer.Package.cards[1].baseId);
        }
        else
        {
            Assert.Equal(items[prize.itemId - 1] + prize.number, GamePlayer.LocalPlayer.Package.ItemNumber(prize.itemId));
        }
        Assert.True(panel.GETBtn.isEnabled);
        Assert.False(panel.ChaAllBtn.isEnabled);
    }

    [Fact]
    public void WheelWithoutCouponsRefusesAndBuyingThemIsUnpaid()
    {
        UIWheelsPrizePanel panel = OpenWheel("walt");
        lock (game.accounts)
        {
            // A recorded turn means the next one needs a coupon, which the role lacks, so the turn
            // is refused and the record still holds one entry.
            Account("walt").Player.Get<int[]>("zhuanpan_reward_record")[0] = 1;
        }
        Click(panel.GETBtn);
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.text("ui_coupon_not_enough"));
        Assert.True(panel.GETBtn.isEnabled);
        Assert.Single(Array.FindAll(Account("walt").Player.Get<int[]>("zhuanpan_reward_record"), id => id != 0));

        Click(panel.AddCoupons);
        GameObject buy = panel.transform.Find("PopBuyCoupons").gameObject;
        Assert.True(buy.activeSelf);
        EngineLoop.Step();
        // Buying from the coupon popup leaves item 14 at 0 on both client and server.
        Click(buy.transform.Find("Panel/Buy1"));
        EngineLoop.Step();
        Assert.Equal(0, GamePlayer.LocalPlayer.Package.ItemNumber(14));
        Assert.Equal(0, Account("walt").Item(14));
    }

    [Fact]
    public void WelfareCountsDiamondsSpentAndTopUpStaysUnpaid()
    {
        MainTable main = PastFirstLevel("fred", "Fred");
        GameWorld.Msg_c2s_LuckyChouJiang ten = new GameWorld.Msg_c2s_LuckyChouJiang();
        ten.type = 1;
        // A ten draw of type 1 spends diamonds, which the spending tab counts.
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_LuckyChouJiang, ten);
        RunUntil(() => !main.daysignmark.gameObject.activeSelf);
        Assert.True(main.topupcost.gameObject.activeSelf);
        Click(main.topupcost);
        UIFuliPanel panel = Wait(() => UIFuliPanel.Instance);
        RunUntil(() => panel.tasklist[1] != null && panel.father.GetComponentsInChildren<CallTask>().Length == 1);
        CallTask topup = panel.father.GetComponentsInChildren<CallTask>()[0];
        // The first tab's task stands at 0 of 100, and the badge is on the second tab.
        Assert.Equal("0/100", topup.progress.text);
        Assert.False(panel.canbemark[0].activeSelf);
        Assert.True(panel.canbemark[1].activeSelf);

        Click(panel.cost);
        RunUntil(() => panel.father.GetComponentsInChildren<CallTask>().Length == 2);
        CallTask[] rows = panel.father.GetComponentsInChildren<CallTask>();
        Assert.Equal("100/100", rows[0].progress.text);
        Assert.Equal("500/500", rows[1].progress.text);
        EngineLoop.Step();
        int gold = GamePlayer.LocalPlayer.gold;
        Click(rows[0].GetAwardBtn);
        // The first spending claim gives 10000 gold and leaves task 10 as the only row.
        RunUntil(() => panel.gold.text == (gold + 10000).ToString() && panel.father.GetComponentsInChildren<CallTask>().Length == 1);
        Assert.Equal(10, panel.father.GetComponentsInChildren<CallTask>()[0].taskData.id);
    }

    [Fact]
    public void ShareShowsTheKeyAndAShareToTheZoneIsRewarded()
    {
        MainTable main = PastFirstLevel("sam", "Sam");
        Click(main.btnShare.transform);
        UISharePanel panel = Wait(() => UISharePanel.Instance);
        RunUntil(() => panel.taskShareZone.taskData != null && panel.taskInviteRoot.GetComponentsInChildren<UIShareTask>().Length == 1);
        Assert.Equal("Invite a friend", panel.taskInviteRoot.GetComponentsInChildren<UIShareTask>()[0].labelMsg.text);
        Assert.Equal("Share to zone", panel.taskShareZone.labelMsg.text);
        Assert.Equal("0/1", panel.taskShareZone.labelNum[0].text);
        Click(panel.btnShareSession);
        // The dialog shows the server's my_key, and the second check makes sure the key is not
        // empty.
        Assert.Equal("Key:" + Account("sam").Player["my_key"], UIDialog.Instance.labelText.text);
        Assert.NotEqual("Key:", UIDialog.Instance.labelText.text);

        // The share goes through the SDK, whose stand-in fails unless the test lets it succeed.
        Click(panel.btnShareZone);
        // The first share does not count on the server.
        Assert.Equal(0, Account("sam").Player.Int("share_zone_count"));
        // The flag is set only around the second share, and finally clears it even if the click
        // throws.
        anysdk.AnySDKShare.Succeed = true;
        try
        {
            Click(panel.btnShareZone);
        }
        finally
        {
            anysdk.AnySDKShare.Succeed = false;
        }
        // State 1 lets the task be claimed, and the claim gives 10 diamonds and moves it to state
        // 2.
        RunUntil(() => panel.taskShareZone.taskState.state == 1);
        Assert.Equal("1/1", panel.taskShareZone.labelNum[0].text);
        int diamonds = GamePlayer.LocalPlayer.diamond;
        Click(panel.taskShareZone.btnGet);
        RunUntil(() => GamePlayer.LocalPlayer.diamond == diamonds + 10 && panel.taskShareZone.taskState.state == 2);
        Assert.False(panel.taskShareZone.EnableButton);
    }

    [Fact]
    public void HolidayDrawsRaiseTheScoreAndRankAndItsRewardsAreGiven()
    {
        // Another player draws ten first.
        PastFirstLevel("hank", "Hank");
        GameWorld.Msg_c2s_HolidayChouka ten = new GameWorld.Msg_c2s_HolidayChouka();
        ten.type = 1;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_HolidayChouka, ten);
        // Ten cards from the draw plus the starting one make 11.
        RunUntil(() => GamePlayer.LocalPlayer.Package.cards.Count == 11);

        // A second client logs into a new account and creates its role, then waits until the
        // server has seen two EnterLevel requests.
        NewClient();
        LogIn("holly", "pw");
        UICreatRole role = Wait(() => UICreatRole.Instance);
        role.rolename.value = "Holly";
        Click(role.btnconfirm);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) == 2);
        lock (game.accounts)
        {
            // Written under lock before logging in again, so the new session loads it.
            Account("holly").Player.Get<int[]>("score")[0] = 3;
        }
        NewClient();
        LogIn("holly", "pw");
        MainTable main = Wait(() => MainTable.Instance);
        Click(main.actbtn);
        NationalDay panel = Wait(() => NationalDay.Instance);
        RunUntil(() => panel.myrank.text == "2");
        Assert.Equal("0", panel.myscore.text);
        Assert.Equal(DataSet.text("ui_free"), panel.freetime.text);
        // The rank list has one line per player, giving rank, name and score.
        Assert.Equal("1 Hank 10\n2 Holly 0\n", panel.ranklist.text);

        int diamonds = GamePlayer.LocalPlayer.diamond;
        Click(panel.onebtn);
        RunUntil(() => panel.myscore.text == "1");
        // The free single draw raises the score to 1, costs nothing and adds one card.
        Assert.Equal(diamonds, GamePlayer.LocalPlayer.diamond);
        Assert.Equal(2, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.NotEqual(DataSet.text("ui_free"), panel.freetime.text);
        Click(panel.tenbtn);
        RunUntil(() => panel.myscore.text == "11");
        Assert.Equal("1", panel.myrank.text);
        // The ten draw costs 450 diamonds and raises the score to 11, first place.
        Assert.Equal(diamonds - 450, GamePlayer.LocalPlayer.diamond);

        Click(panel.rewardbtn);
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.text("ui_get_success"));
        // The reward gives 10 diamonds back, and a second claim is refused with error_no_reward.
        Assert.Equal(diamonds - 440, GamePlayer.LocalPlayer.diamond);
        Click(panel.rewardbtn);
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.GetErrorString("error_no_reward"));

        lock (game.accounts)
        {
            // With the event's end moved into the past, a draw is refused and the score stays 11.
            game.tables.world.holiday_end_time = "2020-01-01";
        }
        Click(panel.tenbtn);
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.GetErrorString("error_activity_over"));
        Assert.Equal("11", panel.myscore.text);
    }

    [Fact]
    public void HolidayDrawsGiveOnlyRobotsAPlayerOwns()
    {
        // The card table holds the enemies too (Drone, Guard: no parts).
        Click(PastFirstLevel("hugo", "Hugo").actbtn);
        Click(Wait(() => NationalDay.Instance).tenbtn);
        RunUntil(() => GamePlayer.LocalPlayer.Package.cards.Count == 11);
        // Every card drawn has a non-zero ssId in its base data.
        Assert.All(GamePlayer.LocalPlayer.Package.cards, c => Assert.NotEqual(0, c.BaseData().ssId));
    }

    [Fact]
    public void SignInBadgeFollowsTheServerAndThePanelOpensAndCloses()
    {
        // Replaces the server's CheckNewInfo reply with a new login and no pay rewards, so the
        // sign-in badge shows and the task badge does not.
        game.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_CheckNewInfo, req =>
        {
            GamePlayer.Msg_s2c_CheckNewInfoAck news = new GamePlayer.Msg_s2c_CheckNewInfoAck();
            news.new_login = true;
            news.pay_reward = new int[0];
            return news;
        });
        MainTable main = PastFirstLevel("sid", "Sid");
        // The answer has come when the task badge, flagged off, is hidden.
        RunUntil(() => !main.taskmark.gameObject.activeSelf);
        Assert.True(main.daysignmark.gameObject.activeSelf);
        Click(main.signupbtn);
        // The sign-in button replaces the main screen, and back brings it back.
        Assert.Null(MainTable.Instance);
        UIDaySignPanel panel = Wait(() => UIDaySignPanel.Instance);
        Click(panel.backbtn);
        Assert.Null(UIDaySignPanel.Instance);
        Assert.NotNull(MainTable.Instance);
    }
}
