// Part of the stand-in game server: the main screen's news flags (P 49 CheckNewInfo), from the player's state and the tables.
using System;

/// <summary>
/// The flags the main screen shows as badges and event buttons. Each follows what the server
/// keeps: the first top-up rewards the player's payments, the lucky draw the world table's dates,
/// the task badge a task to claim and the top-up and spending rewards their tiers (RewardRequests).
/// The world boss's button shows while the server's boss is up (DungeonRequests). The features
/// that keep no state here answer false: the daily tasks' own badge (new_day_task), sign-in
/// (new_login) and the holiday event (holiday, holiday_free).
/// </summary>
public static class MainRequests
{
    /// <summary>
    /// One state a first top-up reward, as many as the message holds: 0 until the player has paid,
    /// then 1, ready to take.
    /// </summary>
    const int PayRewards = 5;

    public static void Register(GameServer server)
    {
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_CheckNewInfo, CheckNewInfo);
    }

    static object CheckNewInfo(Request req)
    {
        ServerObject p = req.player.Player;
        GamePlayer.Msg_s2c_CheckNewInfoAck news = new GamePlayer.Msg_s2c_CheckNewInfoAck();
        bool paid = p.Int("vipExp") > 0 || Array.Exists(p.Get<int[]>("pay_item_count"), n => n > 0);
        news.pay_reward = new int[PayRewards];
        for (int i = 0; i < PayRewards; i++)
        {
            news.pay_reward[i] = paid ? 1 : 0;
        }
        news.new_task = RewardRequests.ToClaim(req, 0, 1, 2, 3, 4);
        news.topupcost = RewardRequests.Listed(req, 10, 11);
        news.boss = DungeonRequests.BossAlive(req);
        config_world world = req.server.tables.world;
        DateTime start, end;
        news.choujiang = DateTime.TryParse(world.luckyprize_start_time, out start) && DateTime.TryParse(world.luckyprize_end_time, out end)
            && DateTime.Now >= start && DateTime.Now <= end;
        return news;
    }
}
