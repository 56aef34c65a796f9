// Part of the stand-in game server: the rewards' answers (tasks, welfare, share, lucky draw, lucky wheel, holiday event).
using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Tasks are the config_task rows of the show type asked for, their progress counted from the
/// player's state (levels passed, draws, level, VIP, top-up, diamonds spent, invites, shares,
/// holiday score); a daily task counts what was done since it was last claimed, and is claimed
/// once a day, the others once. The lucky draw and the holiday draws pick at random from their pools and charge
/// diamonds; the wheel picks a cell not yet won this round and charges coupons (item 14).
/// </summary>
public static class RewardRequests
{
    const int Coupon = 14;
    const int HolidayRewards = 12;
    // The lucky draw's jackpot and the logs of every player, kept under an id no player object takes.
    const long LuckyPool = -123;

    static readonly Random random = new Random();

    public static void Register(GameServer server)
    {
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GetTaskList, TaskList);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GetTaskReward, TaskReward);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_ShareZone, req =>
        {
            Count(req.player, "share_zone_count", 1);
            return new object();
        });
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetLuckyChouJiangInfo, LuckyInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_LuckyChouJiang, LuckyDraw);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GetSelfChouJiangLogs, LuckyLogs);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetTurnInfo, TurnInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_Turn, Turn);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetAllReward, TurnAll);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetHolidayRank, HolidayRank);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_HolidayChouka, HolidayDraw);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetHolidayReward, HolidayReward);
    }

    static int Today
    {
        get { return (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays; }
    }

    /// <summary>
    /// A counter of the player's kept in a key of the player object that starts again each day.
    /// </summary>
    static int CountToday(ServerPlayer sp, string key)
    {
        if (sp.Player.Int(key + "_day") != Today)
        {
            sp.Player[key + "_day"] = Today;
            sp.Player[key] = 0;
        }
        return sp.Player.Int(key);
    }

    static void Count(ServerPlayer sp, string key, int n)
    {
        sp.Player[key] = sp.Player.Int(key) + n;
        sp.Changed(sp.Player);
    }

    // ---- tasks ----

    static int[] TaskKey(ServerPlayer sp, string key, int rows)
    {
        int[] a = sp.Player.Get<int[]>(key);
        if (a == null || a.Length < rows)
        {
            int[] b = new int[rows];
            if (a != null)
            {
                Array.Copy(a, b, a.Length);
            }
            sp.Player[key] = a = b;
        }
        return a;
    }

    /// <summary>
    /// What a task counts, read from the player's state by its list and its Goto.
    /// </summary>
    static int Done(Request req, config_task t)
    {
        ServerPlayer sp = req.player;
        ServerObject p = sp.Player;
        switch (t.showType)
        {
            case 1: return p.Int("level");
            // VIP exp is what the player paid, in diamonds.
            case 3:
            case 10: return p.Int("vipExp");
            case 4: return p.Int("vipLevel");
            case 11: return p.Int("diamond_spent");
            case (int)Task.showType_enum.BeforeActive: return sp.Item(GamePlayer.ITEM_ID_INVITE);
            case (int)Task.showType_enum.AppStore: return p.Int("share_zone_count");
            case HolidayRewards: return sp.Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID);
        }
        switch (t.Goto)
        {
            case "GotoLevelNormal":
            case "GotoLevelDifficulty":
                int difficulty = t.Goto == "GotoLevelNormal" ? 0 : 1;
                int[] score = p.Get<int[]>("score");
                List<config_level> levels = req.server.tables.Get<config_level>("config_level");
                int passed = 0;
                for (int i = 0; i < score.Length && i < levels.Count; i++)
                {
                    if (score[i] > 0 && levels[i].difficulty == difficulty)
                    {
                        passed++;
                    }
                }
                return passed;
            case "GotoChouka": return p.Int("gold_chouka_count") + p.Int("diamond_chouka_count");
        }
        return 0;
    }

    /// <summary>
    /// The task's row as the list shows it: param against needNum, state 0 not done, 1 to claim,
    /// 2 claimed.
    /// </summary>
    static GamePlayer.TaskData State(Request req, config_task t)
    {
        int rows = req.server.tables.Count("config_task");
        int[] claimed = TaskKey(req.player, "task_claimed", rows);
        int[] from = TaskKey(req.player, "task_from", rows);
        int done = Done(req, t);
        bool daily = t.showType == 0;
        if (daily)
        {
            done -= from[t.id - 1];
        }
        GamePlayer.TaskData d = new GamePlayer.TaskData();
        d.id = t.id;
        d.param = new int[t.needNum.Length];
        d.state = 1;
        for (int i = 0; i < d.param.Length; i++)
        {
            d.param[i] = Math.Max(done, 0);
            if (d.param[i] < t.needNum[i])
            {
                d.state = 0;
            }
        }
        if (claimed[t.id - 1] != 0 && (!daily || claimed[t.id - 1] == Today))
        {
            d.state = 2;
        }
        d.progress = t.needNum.Length > 0 ? Math.Min(d.param[0], t.needNum[0]) + "/" + t.needNum[0] : string.Empty;
        return d;
    }

    /// <summary>
    /// Whether a task of these show types can be claimed: the main screen's task badge.
    /// </summary>
    public static bool ToClaim(Request req, params int[] showTypes)
    {
        return req.server.tables.Get<config_task>("config_task").Exists(t => Array.IndexOf(showTypes, t.showType) >= 0 && State(req, t).state == 1);
    }

    /// <summary>
    /// Whether the table lists tasks of these show types: the main screen's welfare button.
    /// </summary>
    public static bool Listed(Request req, params int[] showTypes)
    {
        return req.server.tables.Get<config_task>("config_task").Exists(t => Array.IndexOf(showTypes, t.showType) >= 0);
    }

    static object TaskList(Request req)
    {
        GamePlayer.Msg_c2s_GetTaskList body = req.Body<GamePlayer.Msg_c2s_GetTaskList>();
        GamePlayer.Msg_s2c_GetTaskListAck ack = new GamePlayer.Msg_s2c_GetTaskListAck();
        ack.show_type = body.show_type;
        ack.time = string.Empty;
        // The share panel shows claimed rows greyed; the other lists leave them out, since their
        // rows claim whatever is not state 0.
        bool share = body.show_type == (int)Task.showType_enum.BeforeActive || body.show_type == (int)Task.showType_enum.AppStore;
        if (share && string.IsNullOrEmpty((string)req.player.Player["my_key"]))
        {
            // The player's invite key, made when the share panel first asks.
            req.player.Player["my_key"] = "K" + req.player.accountId.ToString("D5");
            req.player.Changed(req.player.Player);
        }
        List<GamePlayer.TaskData> list = new List<GamePlayer.TaskData>();
        foreach (config_task t in req.server.tables.Get<config_task>("config_task"))
        {
            if (t.showType != body.show_type)
            {
                continue;
            }
            GamePlayer.TaskData d = State(req, t);
            if (d.state != 2 || share)
            {
                list.Add(d);
            }
        }
        ack.task = list.ToArray();
        return ack;
    }

    static object TaskReward(Request req)
    {
        GamePlayer.Msg_s2c_GetTaskRewardAck ack = new GamePlayer.Msg_s2c_GetTaskRewardAck();
        ack.taskId = req.Body<GamePlayer.Msg_c2s_GetTaskReward>().taskId;
        config_task t = req.server.tables.Row<config_task>("config_task", ack.taskId);
        if (t == null)
        {
            return ack;
        }
        GamePlayer.TaskData d = State(req, t);
        if (d.state != 1)
        {
            // 0: not done yet; 2: claimed already.
            ack.result = d.state == 0 ? 0 : 2;
            return ack;
        }
        Claim(req, t);
        ack.result = 1;
        return ack;
    }

    static void Claim(Request req, config_task t)
    {
        ServerPlayer sp = req.player;
        TaskKey(sp, "task_claimed", t.id)[t.id - 1] = Today;
        TaskKey(sp, "task_from", t.id)[t.id - 1] = Done(req, t);
        sp.Changed(sp.Player);
        Give(req, t.item1, t.num1);
        Give(req, t.item2, t.num2);
        Give(req, t.item3, t.num3);
        Give(req, t.item4, t.num4);
        if (t.cardId != 0)
        {
            EconomyRequests.AddCard(req, t.cardId);
        }
        if (t.exp != 0)
        {
            // Exp raises the level as a battle's does; P 22 tells the client, which shows the level-up.
            BattleRequests.GainExp(req.server.tables, sp, t.exp);
            BattleRequests.SyncExpLevel(req);
        }
    }

    static void Give(Request req, int item, int n)
    {
        if (item != 0 && n != 0)
        {
            req.player.AddItem(item, n);
        }
    }

    // ---- lucky draw ----

    static ServerObject Lucky(Request req)
    {
        ServerObject pool;
        if (!req.server.shared.TryGetValue(LuckyPool, out pool))
        {
            pool = new ServerObject(LuckyPool, 0);
            pool["storeDiamond"] = 0;
            req.server.shared[LuckyPool] = pool;
        }
        return pool;
    }

    static List<string> Logs(ServerObject o)
    {
        return new List<string>(o.Get<string[]>("choujiang_logs") ?? new string[0]);
    }

    static void Log(ServerObject o, string log)
    {
        List<string> logs = Logs(o);
        logs.Add(log);
        o["choujiang_logs"] = logs.ToArray();
    }

    static void SyncChouJiang(Request req)
    {
        GamePlayer.Msg_s2c_SyncChouJiang sync = new GamePlayer.Msg_s2c_SyncChouJiang();
        sync.onsale_choujiang_count_today = CountToday(req.player, "onsale_choujiang_count_today");
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncChouJiang, sync);
    }

    static object LuckyInfo(Request req)
    {
        SyncChouJiang(req);
        ServerObject pool = Lucky(req);
        GameWorld.Msg_s2c_GetLuckyChouJiangInfoAck ack = new GameWorld.Msg_s2c_GetLuckyChouJiangInfoAck();
        ack.error = string.Empty;
        ack.storeDiamond = pool.Int("storeDiamond");
        List<string> logs = Logs(pool);
        ack.Luckiers_logs = logs.GetRange(Math.Max(0, logs.Count - 20), Math.Min(20, logs.Count));
        return ack;
    }

    static bool Over(string end)
    {
        DateTime date;
        return DateTime.TryParse(end, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out date) && DateTime.UtcNow.Date > date;
    }

    /// <summary>
    /// A single draw is half price while the day's half-price draws last, a ten-draw nine times
    /// the price; each draw is one of the shown items, picked at random. What is paid goes to the
    /// jackpot, which a draw of diamonds wins.
    /// </summary>
    static object LuckyDraw(Request req)
    {
        config_world world = req.server.tables.world;
        int type = req.Body<GameWorld.Msg_c2s_LuckyChouJiang>().type;
        GameWorld.Msg_s2c_LuckyChouJiangAck ack = new GameWorld.Msg_s2c_LuckyChouJiangAck();
        ServerPlayer sp = req.player;
        int half = CountToday(sp, "onsale_choujiang_count_today");
        int price = type == 1 ? world.luckyprize_choujiang_diamond * 9 : half < world.choujiang_max_half_diamond_count ? world.luckyprize_choujiang_diamond / 2 : world.luckyprize_choujiang_diamond;
        if (Over(world.luckyprize_end_time))
        {
            ack.error = "error_activity_over";
            return ack;
        }
        if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, price))
        {
            ack.error = "error_diamond_not_enough";
            return ack;
        }
        if (type != 1 && half < world.choujiang_max_half_diamond_count)
        {
            Count(sp, "onsale_choujiang_count_today", 1);
            SyncChouJiang(req);
        }
        ServerObject pool = Lucky(req);
        pool["storeDiamond"] = pool.Int("storeDiamond") + price;
        List<GamePlayer.LotteryData> data = new List<GamePlayer.LotteryData>();
        for (int i = 0; i < (type == 1 ? 10 : 1); i++)
        {
            GamePlayer.LotteryData d = new GamePlayer.LotteryData();
            d.itemId = world.luckychoujiang_item_show[random.Next(world.luckychoujiang_item_show.Length)];
            d.itemNumber = 1;
            if (d.itemId == GamePlayer.ITEM_DIAMOND_ID)
            {
                d.itemNumber = Math.Max(1, pool.Int("storeDiamond"));
                pool["storeDiamond"] = 0;
            }
            sp.AddItem(d.itemId, d.itemNumber);
            string item = req.server.tables.Row<config_item>("config_item", d.itemId).name;
            string log = string.Format("{0} {1} x{2}", sp.Player["name"], item, d.itemNumber);
            Log(sp.Player, log);
            Log(pool, log);
            data.Add(d);
        }
        ack.error = string.Empty;
        ack.data = data.ToArray();
        return ack;
    }

    static object LuckyLogs(Request req)
    {
        GamePlayer.Msg_s2c_GetSelfChouJiangLogsAck ack = new GamePlayer.Msg_s2c_GetSelfChouJiangLogsAck();
        ack.error = string.Empty;
        ack.player_choujiang_logs = Logs(req.player.Player);
        return ack;
    }

    // ---- lucky wheel ----

    static int[] Record(ServerPlayer sp)
    {
        int[] record = sp.Player.Get<int[]>("zhuanpan_reward_record");
        if (record == null)
        {
            sp.Player["zhuanpan_reward_record"] = record = new int[15];
        }
        return record;
    }

    static bool TurnOpen(Request req)
    {
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return now >= req.server.tables.world.turn_start_time && now < req.server.tables.world.turn_end_time;
    }

    static object TurnInfo(Request req)
    {
        GameWorld.Msg_c2s_TurnInfoAck ack = new GameWorld.Msg_c2s_TurnInfoAck();
        ack.turnOpen = req.player != null && req.player.Player != null && TurnOpen(req);
        ack.zhuanpan_reward_record = ack.turnOpen ? Record(req.player) : new int[0];
        return ack;
    }

    static int Won(int[] record)
    {
        return Array.FindAll(record, id => id != 0).Length;
    }

    /// <summary>
    /// The first turn of a round is free, the next ones cost Turn_pan_count[won] coupons; the cell
    /// is one not yet won, at random, and its prize is given at once.
    /// </summary>
    static object Turn(Request req)
    {
        GameWorld.Msg_c2s_TurnAck ack = new GameWorld.Msg_c2s_TurnAck();
        ServerPlayer sp = req.player;
        int[] record = Record(sp);
        int won = Won(record);
        if (!TurnOpen(req))
        {
            ack.error = "error_activity_over";
            return ack;
        }
        if (won == record.Length)
        {
            ack.error = "ui_turn_all_won";
            return ack;
        }
        int cost = won == 0 ? 0 : req.server.tables.world.Turn_pan_count[won];
        if (sp.Item(Coupon) < cost)
        {
            ack.error = "ui_coupon_not_enough";
            return ack;
        }
        if (cost > 0)
        {
            sp.AddItem(Coupon, -cost);
        }
        List<int> left = new List<int>();
        for (int id = 1; id <= record.Length; id++)
        {
            if (Array.IndexOf(record, id) < 0)
            {
                left.Add(id);
            }
        }
        ack.turnId = left[random.Next(left.Count)];
        record[won] = ack.turnId;
        config_turn cell = req.server.tables.Row<config_turn>("config_turn", ack.turnId);
        if (cell.cardId != 0)
        {
            EconomyRequests.AddCard(req, cell.cardId);
        }
        else
        {
            Give(req, cell.itemId, cell.number);
        }
        sp.Changed(sp.Player);
        return ack;
    }

    /// <summary>
    /// Once all fifteen cells are won the round is collected: the prizes were given turn by turn,
    /// so this shows them and starts a new round.
    /// </summary>
    static object TurnAll(Request req)
    {
        GameWorld.Msg_c2s_TurnAllRewardAck ack = new GameWorld.Msg_c2s_TurnAllRewardAck();
        int[] record = Record(req.player);
        if (Won(record) < record.Length)
        {
            ack.error = "ui_turn_not_all_won";
            return ack;
        }
        ack.data = (int[])record.Clone();
        Array.Clear(record);
        req.player.Changed(req.player.Player);
        return ack;
    }

    // ---- holiday event ----

    static bool FreeDraw(ServerPlayer sp)
    {
        return sp.Player.Int("holiday_free_day") != Today;
    }

    static object HolidayRank(Request req)
    {
        GameWorld.Msg_s2c_GetHolidayRankAck ack = new GameWorld.Msg_s2c_GetHolidayRankAck();
        List<ServerPlayer> all = new List<ServerPlayer>();
        foreach (ServerPlayer sp in req.server.accounts.Values)
        {
            if (sp.Player != null && sp.Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID) > 0 || sp == req.player)
            {
                all.Add(sp);
            }
        }
        all.Sort((a, b) => b.Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID).CompareTo(a.Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID)));
        int n = Math.Min(all.Count, 10);
        ack.players = new PlayerInfo[n];
        ack.scores = new int[n];
        for (int i = 0; i < n; i++)
        {
            ack.players[i] = SocialRequests.Player(all[i]);
            ack.scores[i] = all[i].Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID);
        }
        ack.my_rank = all.IndexOf(req.player) + 1;
        ack.my_score = req.player.Item(GamePlayer.ITEM_HOLIDAY_SCORE_ID);
        ack.my_free_time_left = FreeDraw(req.player) ? 0 : (float)(DateTime.UtcNow.Date.AddDays(1) - DateTime.UtcNow).TotalSeconds;
        return ack;
    }

    /// <summary>
    /// A robot a player collects at random a draw, a point of event score each; the day's first
    /// single draw is free, then holiday_chouka_diamond a draw and nine times that for ten.
    /// </summary>
    static object HolidayDraw(Request req)
    {
        config_world world = req.server.tables.world;
        int type = req.Body<GameWorld.Msg_c2s_HolidayChouka>().type;
        GameWorld.Msg_s2c_HolidayChoukaAck ack = new GameWorld.Msg_s2c_HolidayChoukaAck();
        ServerPlayer sp = req.player;
        if (Over(world.holiday_end_time))
        {
            ack.error = "error_activity_over";
            return ack;
        }
        int draws = type == 1 ? 10 : 1;
        if (type != 1 && FreeDraw(sp))
        {
            sp.Player["holiday_free_day"] = Today;
            sp.Changed(sp.Player);
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, type == 1 ? world.holiday_chouka_diamond * 9 : world.holiday_chouka_diamond))
        {
            ack.error = "error_diamond_not_enough";
            return ack;
        }
        List<config_card> cards = req.server.tables.Get<config_card>("config_card");
        List<config_card> robots = EconomyRequests.Robots(cards);
        ack.data = new GamePlayer.LotteryData[draws];
        for (int i = 0; i < draws; i++)
        {
            ack.data[i] = new GamePlayer.LotteryData();
            ack.data[i].cardId = EconomyRequests.AddCard(req, cards.IndexOf(robots[random.Next(robots.Count)]) + 1).id;
            ack.data[i].cardStar = 1;
        }
        sp.AddItem(GamePlayer.ITEM_HOLIDAY_SCORE_ID, draws);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// Gives every score tier (config_task rows of show type 12) reached and not yet claimed.
    /// </summary>
    static object HolidayReward(Request req)
    {
        GameWorld.Msg_s2c_GetHolidayRewardAck ack = new GameWorld.Msg_s2c_GetHolidayRewardAck();
        ack.error = "error_no_reward";
        if (Over(req.server.tables.world.holiday_end_time))
        {
            ack.error = "error_activity_over";
            return ack;
        }
        foreach (config_task t in req.server.tables.Get<config_task>("config_task"))
        {
            if (t.showType == HolidayRewards && State(req, t).state == 1)
            {
                Claim(req, t);
                ack.error = string.Empty;
            }
        }
        return ack;
    }
}
