// Part of the stand-in game server: the campaign's team and guide answers (P 3 GroupCard, W 49 ChangeBattleGroup, P 51 NotifyGuideEnd).
using System.Collections.Generic;

/// <summary>
/// A team is saved when each of its first five ids is 0 or a card of the player's, none twice, and
/// at least one is a card: P 3 keeps them as the player's groups (P 24 SyncGroup; the sixth slot,
/// a mech another player lends, is not kept), W 49 as the arena member's cards. Either answers result 1, or 0 for a team refused. A
/// finished guide is kept in the player's guides.
/// </summary>
public static class CampaignRequests
{
    public static void Register(GameServer server)
    {
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GroupCard, GroupCard);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ChangeBattleGroup, ChangeBattleGroup);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_NotifyGuideEnd, NotifyGuideEnd);
    }

    static object GroupCard(Request req)
    {
        GamePlayer.Msg_s2c_GroupCardAck ack = new GamePlayer.Msg_s2c_GroupCardAck();
        long[] team = Team(req.player, req.Body<GamePlayer.Msg_c2s_GroupCard>().group, 5);
        if (team != null)
        {
            long[] groups = new long[6];
            team.CopyTo(groups, 0);
            req.player.Player["groups"] = groups;
            // The sync leaves the sixth slot, a mech borrowed for the next battle, as it is.
            GamePlayer.Msg_s2c_SyncGroup sync = new GamePlayer.Msg_s2c_SyncGroup();
            sync.groupMembers = team;
            req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncGroup, sync);
            ack.result = 1;
        }
        return ack;
    }

    static object ChangeBattleGroup(Request req)
    {
        GameWorld.Msg_s2c_ChangeBattleGroupAck ack = new GameWorld.Msg_s2c_ChangeBattleGroupAck();
        long[] team = Team(req.player, req.Body<GameWorld.Msg_c2s_ChangeBattleGroup>().group, 5);
        if (team != null)
        {
            ServerObject arena = req.player.Get(req.player.Player.Link("ArenaMember"));
            arena["cards"] = team;
            req.player.Changed(arena);
            ack.result = 1;
        }
        return ack;
    }

    /// <summary>
    /// The first slots of the team, or null when it is refused.
    /// </summary>
    static long[] Team(ServerPlayer sp, long[] group, int slots)
    {
        long[] team = new long[slots];
        HashSet<long> seen = new HashSet<long>();
        for (int i = 0; group != null && i < group.Length && i < slots; i++)
        {
            if (group[i] == 0)
            {
                continue;
            }
            ServerObject card = sp.Get(group[i]);
            if (card == null || card.type != ClassType.GameCard || !seen.Add(group[i]))
            {
                return null;
            }
            team[i] = group[i];
        }
        return seen.Count > 0 ? team : null;
    }

    static object NotifyGuideEnd(Request req)
    {
        GamePlayer.Msg_sync_Guide body = req.Body<GamePlayer.Msg_sync_Guide>();
        bool[] guides = req.player.Player.Get<bool[]>("guides");
        if (body.guide_id < 1 || body.guide_id > guides.Length)
        {
            return null;
        }
        guides[body.guide_id - 1] = true;
        return body;
    }
}
