// Part of the stand-in game server: the unions of all players (list, search, create, join, posts, notice, gold, mercenaries) and the war over the union lands.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Each union is a GameUnion object kept in server.shared and in the objects of each member, so
/// that it comes with their login; its members, applicants and lands are kept beside it. A change
/// of the union is synced to every member who is connected. The rules the client does not show are
/// plain: creating costs gold, posts go one step at a time below the actor's own, a land goes to
/// the stronger side (the levels of its mercenaries) as soon as war is declared on it.
/// </summary>
public static class UnionRequests
{
    const int CreateGold = 10000;
    const int MaxMembers = 10;
    const int WarGold = 1000;
    const int Defenders = 5;

    class Member
    {
        public ServerPlayer sp;
        public int level;
        public int active_value;
        public GameUnion.MercenaryInfo[] mercenary = new GameUnion.MercenaryInfo[2];
    }

    class Union
    {
        public ServerObject obj;
        public readonly List<Member> members = new List<Member>();
        public readonly List<ServerPlayer> asks = new List<ServerPlayer>();
    }

    class Land
    {
        public int id;
        public Union owner;
        public DateTime occupy;
        public Union declared;
        public ServerPlayer declare_man;
        public DateTime declare_time;
        public int wars;
        public GameUnion.MercenaryInfo[] cards = new GameUnion.MercenaryInfo[Defenders];
    }

    class State
    {
        public readonly List<Union> unions = new List<Union>();
        public Dictionary<int, Land> lands;
    }

    static readonly ConditionalWeakTable<GameServer, State> states = new ConditionalWeakTable<GameServer, State>();

    public static void Register(GameServer server)
    {
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetUnionInfo, GetUnionInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_CreateUnion, CreateUnion);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_SearchUnion, SearchUnion);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_JoinUnion, JoinUnion);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_DestroyUnion, DestroyUnion);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetLevelInfo, GetLevelInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetLevelDetailInfo, GetLevelDetailInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_UnionDeclareWar, DeclareWar);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_CheckUnionMap, CheckUnionMap);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_SetNotice, SetNotice);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_LevelUp, req => ChangePost(req, req.Body<GameUnion.Msg_c2s_LevelUp>().targetId, 1));
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_LevelDown, req => ChangePost(req, req.Body<GameUnion.Msg_c2s_LevelDown>().targetId, -1));
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, LeaveUnion);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_SendMercenary, SendMercenary);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_RecvMercenary, RecvMercenary);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_AcceptPlayer, AcceptPlayer);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_GetAskList, GetAskList);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_GetMemberList, req =>
        {
            GameUnion.Msg_s2c_GetMemberListAck ack = new GameUnion.Msg_s2c_GetMemberListAck();
            Union u = Of(req);
            ack.members = u == null ? new GameUnion.MemberInfo[0] : u.members.ConvertAll(Info).ToArray();
            return ack;
        });
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_SetAskInfo, SetAskInfo);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_SendMercenaryToLevel, SendMercenaryToLevel);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_CancelMercenaryFromLevel, CancelMercenaryFromLevel);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_ChangeGold, ChangeGold);
        server.On(ClassType.GameUnion, (int)GameUnion.MsgType.eMT_c2s_GetAvliableMCList, GetAvliableMCList);
    }

    static State StateOf(GameServer server)
    {
        return states.GetValue(server, s => new State());
    }

    /// <summary>
    /// The requesting player's union, or null.
    /// </summary>
    static Union Of(Request req)
    {
        return StateOf(req.server).unions.Find(u => u.members.Exists(m => m.sp == req.player));
    }

    /// <summary>
    /// The cards lent by the other members of the player's union, with their owners (wave defense
    /// takes one into its team).
    /// </summary>
    public static List<KeyValuePair<ServerPlayer, long>> Mercenaries(GameServer server, ServerPlayer sp)
    {
        List<KeyValuePair<ServerPlayer, long>> list = new List<KeyValuePair<ServerPlayer, long>>();
        Union u = StateOf(server).unions.Find(x => x.members.Exists(m => m.sp == sp));
        foreach (Member m in u != null ? u.members : new List<Member>())
            foreach (GameUnion.MercenaryInfo mc in m.mercenary)
                if (m.sp != sp && mc != null)
                    list.Add(new KeyValuePair<ServerPlayer, long>(m.sp, mc.card.id));
        return list;
    }

    /// <summary>
    /// The players of the player's union, the player included; none when no union holds the
    /// player (union chat goes to them).
    /// </summary>
    public static List<ServerPlayer> Members(GameServer server, ServerPlayer sp)
    {
        Union u = StateOf(server).unions.Find(x => x.members.Exists(m => m.sp == sp));
        return u != null ? u.members.ConvertAll(m => m.sp) : new List<ServerPlayer>();
    }

    static Member MemberOf(Union u, ServerPlayer sp)
    {
        return u.members.Find(m => m.sp == sp);
    }

    static GameUnion.MemberInfo Info(Member m)
    {
        GameUnion.MemberInfo mi = new GameUnion.MemberInfo();
        mi.id = m.sp.Player.id;
        mi.pi = SocialRequests.Player(m.sp);
        mi.level = m.level;
        mi.mercenary = m.mercenary;
        mi.active_value = m.active_value;
        return mi;
    }

    static GameWorld.UnionAskInfo AskInfo(Union u, ServerPlayer sp)
    {
        GameWorld.UnionAskInfo info = new GameWorld.UnionAskInfo();
        info.id = u.obj.id;
        info.guid = u.obj.Int("guid");
        info.icon = (string)u.obj["icon"];
        info.name = (string)u.obj["name"];
        info.declaration = (string)u.obj["declaration"];
        info.minLevel = u.obj.Int("minLevel");
        info.ask = u.asks.Contains(sp);
        return info;
    }

    /// <summary>
    /// The union's keys go to every member: to the requester before the ack, to the others now.
    /// </summary>
    static void Sync(Request req, Union u)
    {
        foreach (Member m in u.members)
        {
            m.sp.Changed(u.obj);
            if (m.sp != req.player)
            {
                req.server.Push(m.sp, 0, -1, null);
            }
        }
    }

    static int Gold(ServerPlayer sp)
    {
        return sp.Item(GamePlayer.ITEM_GOLD_ID);
    }

    static object GetUnionInfo(Request req)
    {
        GameWorld.Msg_s2c_GetUnionInfoAck ack = new GameWorld.Msg_s2c_GetUnionInfoAck();
        ack.error = string.Empty;
        ack.unions = StateOf(req.server).unions.ConvertAll(u => AskInfo(u, req.player)).ToArray();
        return ack;
    }

    static object CreateUnion(Request req)
    {
        GameWorld.Msg_c2s_CreateUnion body = req.Body<GameWorld.Msg_c2s_CreateUnion>();
        GameWorld.Msg_s2c_CreateUnionAck ack = new GameWorld.Msg_s2c_CreateUnionAck();
        State state = StateOf(req.server);
        string name = body.name == null ? string.Empty : body.name.Trim();
        if (Of(req) != null)
            ack.error = "error_union_in_union";
        else if (name.Length == 0)
            ack.error = "error_union_name_empty";
        else if (state.unions.Exists(u => (string)u.obj["name"] == name))
            ack.error = "error_union_name_taken";
        else if (!req.player.Pay(GamePlayer.ITEM_GOLD_ID, CreateGold))
            ack.error = "error_gold_not_enough";
        if (ack.error != null)
            return ack;
        Union union = new Union();
        union.obj = req.player.Create(ClassType.GameUnion);
        union.obj["guid"] = (int)union.obj.id;
        union.obj["icon"] = body.icon ?? string.Empty;
        union.obj["name"] = name;
        union.obj["notice"] = string.Empty;
        union.obj["condition"] = 0;
        union.obj["minLevel"] = 0;
        union.obj["declaration"] = body.declaration ?? string.Empty;
        union.obj["gold"] = 0;
        union.obj["logs"] = new long[0];
        req.server.shared[union.obj.id] = union.obj;
        state.unions.Add(union);
        AddMember(req, union, req.player, (int)GameUnion.LevelType.Commander);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The player joins: the union object is added to their objects (for their next login) and
    /// created on their client now; their applications elsewhere are dropped.
    /// </summary>
    static void AddMember(Request req, Union union, ServerPlayer sp, int level)
    {
        foreach (Union u in StateOf(req.server).unions)
            u.asks.Remove(sp);
        Member m = new Member();
        m.sp = sp;
        m.level = level;
        union.members.Add(m);
        if (sp.Get(union.obj.id) != null)
            return;
        sp.objects.Add(union.obj);
        GamePlayer.Msg_s2c_CreateObject create = new GamePlayer.Msg_s2c_CreateObject();
        create.data = ServerPlayer.Document(new[] { union.obj });
        req.SendTo(sp, sp.Player.id, (int)GamePlayer.MsgType.eMT_s2c_CreateObject, create);
    }

    static object SearchUnion(Request req)
    {
        int guid = req.Body<GameWorld.Msg_c2s_SearchUnion>().unionId;
        GameWorld.Msg_s2c_SearchUnionAck ack = new GameWorld.Msg_s2c_SearchUnionAck();
        Union u = StateOf(req.server).unions.Find(x => x.obj.Int("guid") == guid);
        ack.error = u == null ? "error_union_not_found" : string.Empty;
        ack.union = u == null ? null : AskInfo(u, req.player);
        return ack;
    }

    /// <summary>
    /// An application waits for a leader's answer; a union whose condition is not 0 takes the
    /// player at once.
    /// </summary>
    static object JoinUnion(Request req)
    {
        long id = req.Body<GameWorld.Msg_c2s_JoinUnion>().unionId;
        GameWorld.Msg_s2c_JoinUnionAck ack = new GameWorld.Msg_s2c_JoinUnionAck();
        Union u = StateOf(req.server).unions.Find(x => x.obj.id == id);
        if (u == null)
            ack.error = "error_union_not_found";
        else if (Of(req) != null)
            ack.error = "error_union_in_union";
        else if (req.player.Player.Int("level") < u.obj.Int("minLevel"))
            ack.error = "error_level_not_enough";
        else if (u.members.Count >= MaxMembers)
            ack.error = "error_union_full";
        else if (u.asks.Contains(req.player))
            ack.error = "error_union_asked";
        if (ack.error != null)
            return ack;
        if (u.obj.Int("condition") != 0)
            AddMember(req, u, req.player, (int)GameUnion.LevelType.Soldier);
        else
            u.asks.Add(req.player);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// Only the commander disbands; every member gets U 7 LeaveUnionAck, which drops the union on
    /// their client. The union's lands become free.
    /// </summary>
    static object DestroyUnion(Request req)
    {
        GameWorld.Msg_s2c_DestroyUnionAck ack = new GameWorld.Msg_s2c_DestroyUnionAck();
        Union u = Of(req);
        if (u == null || u.obj.id != req.Body<GameWorld.Msg_c2s_DestroyUnion>().unionid)
            ack.error = "error_union_not_found";
        else if (MemberOf(u, req.player).level != (int)GameUnion.LevelType.Commander)
            ack.error = "error_union_no_right";
        if (ack.error != null)
            return ack;
        State state = StateOf(req.server);
        foreach (Land land in Lands(req.server).Values)
        {
            if (land.owner == u)
            {
                land.owner = null;
                land.cards = new GameUnion.MercenaryInfo[Defenders];
            }
            if (land.declared == u)
                land.declared = null;
        }
        GameUnion.Msg_s2c_LeaveUnionAck left = new GameUnion.Msg_s2c_LeaveUnionAck();
        left.error = string.Empty;
        foreach (Member m in u.members)
        {
            m.sp.Destroy(u.obj);
            req.SendTo(m.sp, u.obj.id, (int)GameUnion.MsgType.eMT_s2c_LeaveUnionAck, left);
        }
        state.unions.Remove(u);
        req.server.shared.Remove(u.obj.id);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The error of a request that needs the requester to hold at least the given post, or null.
    /// </summary>
    static string Right(Request req, Union u, GameUnion.LevelType level)
    {
        if (u == null || u.obj.id != req.msg.ID)
            return "error_union_not_found";
        return MemberOf(u, req.player).level < (int)level ? "error_union_no_right" : null;
    }

    static object SetNotice(Request req)
    {
        GameUnion.Msg_s2c_SyncNotice ack = new GameUnion.Msg_s2c_SyncNotice();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Colonel);
        if (ack.error != null)
            return ack;
        u.obj["notice"] = req.Body<GameUnion.Msg_c2s_SetNotice>().notice ?? string.Empty;
        Sync(req, u);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// A post moves one step, and only below the actor's own: a captain cannot make a captain, and
    /// nobody is made commander.
    /// </summary>
    static object ChangePost(Request req, long targetId, int step)
    {
        GameUnion.Msg_s2c_LevelUpAck ack = new GameUnion.Msg_s2c_LevelUpAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Captain);
        if (ack.error != null)
            return ack;
        Member actor = MemberOf(u, req.player);
        Member target = u.members.Find(m => m.sp.Player.id == targetId);
        if (target == null)
            ack.error = "error_union_not_member";
        else if (target.level >= actor.level || target.level + step >= actor.level || target.level + step < 0)
            ack.error = "error_union_no_right";
        if (ack.error != null)
            return ack;
        target.level += step;
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The commander cannot leave, only disband. A member who leaves takes back the mercenaries.
    /// </summary>
    static object LeaveUnion(Request req)
    {
        GameUnion.Msg_s2c_LeaveUnionAck ack = new GameUnion.Msg_s2c_LeaveUnionAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Soldier);
        if (ack.error == null && MemberOf(u, req.player).level == (int)GameUnion.LevelType.Commander)
            ack.error = "error_union_commander_leave";
        if (ack.error != null)
            return ack;
        Member m = MemberOf(u, req.player);
        foreach (GameUnion.MercenaryInfo mc in m.mercenary)
            Unguard(req.server, mc);
        u.members.Remove(m);
        req.player.Destroy(u.obj);
        ack.error = string.Empty;
        return ack;
    }

    static object AcceptPlayer(Request req)
    {
        GameUnion.Msg_c2s_AcceptPlayer body = req.Body<GameUnion.Msg_c2s_AcceptPlayer>();
        GameUnion.Msg_s2c_AcceptPlayerAck ack = new GameUnion.Msg_s2c_AcceptPlayerAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Colonel);
        if (ack.error != null)
            return ack;
        ServerPlayer sp = u.asks.Find(a => a.Player.id == body.playerId);
        if (sp == null)
            ack.error = "error_union_no_ask";
        else if (body.accept && u.members.Count >= MaxMembers)
            ack.error = "error_union_full";
        if (ack.error != null)
            return ack;
        u.asks.Remove(sp);
        if (body.accept)
            AddMember(req, u, sp, (int)GameUnion.LevelType.Soldier);
        ack.error = string.Empty;
        return ack;
    }

    static object GetAskList(Request req)
    {
        GameUnion.Msg_s2c_GetAskListAck ack = new GameUnion.Msg_s2c_GetAskListAck();
        Union u = Of(req);
        ack.asks = u == null ? new PlayerInfo[0] : u.asks.ConvertAll(SocialRequests.Player).ToArray();
        return ack;
    }

    static object SetAskInfo(Request req)
    {
        GameUnion.Msg_c2s_SetAskInfo body = req.Body<GameUnion.Msg_c2s_SetAskInfo>();
        GameUnion.Msg_s2c_SetAskInfoAck ack = new GameUnion.Msg_s2c_SetAskInfoAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Colonel);
        if (ack.error != null)
            return ack;
        u.obj["icon"] = body.icon ?? string.Empty;
        u.obj["declaration"] = body.declaration ?? string.Empty;
        u.obj["condition"] = body.condition;
        u.obj["minLevel"] = body.minLevel;
        Sync(req, u);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// Donating moves the player's gold to the union (and counts as activity); taking gold out is
    /// the commander's.
    /// </summary>
    static object ChangeGold(Request req)
    {
        GameUnion.Msg_c2s_ChangeGold body = req.Body<GameUnion.Msg_c2s_ChangeGold>();
        GameUnion.Msg_s2c_ChangeGoldAck ack = new GameUnion.Msg_s2c_ChangeGoldAck();
        Union u = Of(req);
        ack.error = Right(req, u, body.save ? GameUnion.LevelType.Soldier : GameUnion.LevelType.Commander);
        if (ack.error == null && body.gold <= 0)
            ack.error = "error_union_gold";
        else if (ack.error == null && (body.save ? Gold(req.player) : u.obj.Int("gold")) < body.gold)
            ack.error = "error_gold_not_enough";
        if (ack.error != null)
            return ack;
        int gold = body.save ? body.gold : -body.gold;
        req.player.AddItem(GamePlayer.ITEM_GOLD_ID, -gold);
        u.obj["gold"] = u.obj.Int("gold") + gold;
        if (body.save)
            MemberOf(u, req.player).active_value += body.gold;
        Sync(req, u);
        ack.error = string.Empty;
        ack.now_gold = u.obj.Int("gold");
        return ack;
    }

    /// <summary>
    /// One of the player's own cards goes to a free barracks slot (two a member).
    /// </summary>
    static object SendMercenary(Request req)
    {
        long cardId = req.Body<GameUnion.Msg_c2s_SendMercenary>().cardId;
        GameUnion.Msg_s2c_SendMercenaryAck ack = new GameUnion.Msg_s2c_SendMercenaryAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Soldier);
        if (ack.error != null)
            return ack;
        Member m = MemberOf(u, req.player);
        ServerObject card = req.player.Get(cardId);
        int slot = Array.IndexOf(m.mercenary, null);
        if (card == null || card.type != ClassType.GameCard)
            ack.error = "error_card_not_found";
        else if (Array.Exists(m.mercenary, mc => mc != null && mc.card.id == cardId))
            ack.error = "error_union_mercenary_sent";
        else if (slot < 0)
            ack.error = "error_union_barracks_full";
        if (ack.error != null)
            return ack;
        GameUnion.MercenaryInfo info = new GameUnion.MercenaryInfo();
        info.card = new CardInfo();
        info.card.id = card.id;
        info.card.baseId = card.Int("baseId");
        info.card.level = card.Int("level");
        info.card.star = card.Int("star");
        info.price = info.card.level * 100;
        m.mercenary[slot] = info;
        ack.error = string.Empty;
        ack.mi = Info(m);
        return ack;
    }

    static object RecvMercenary(Request req)
    {
        long cardId = req.Body<GameUnion.Msg_c2s_RecvMercenary>().cardId;
        GameUnion.Msg_s2c_RecvMercenaryAck ack = new GameUnion.Msg_s2c_RecvMercenaryAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Soldier);
        if (ack.error != null)
            return ack;
        Member m = MemberOf(u, req.player);
        int slot = Array.FindIndex(m.mercenary, mc => mc != null && mc.card.id == cardId);
        if (slot < 0)
        {
            ack.error = "error_union_no_mercenary";
            return ack;
        }
        Unguard(req.server, m.mercenary[slot]);
        m.mercenary[slot] = null;
        ack.error = string.Empty;
        ack.mi = Info(m);
        return ack;
    }

    /// <summary>
    /// Other members' mercenaries that guard no land, for a level's sixth slot; the answer has the
    /// member list's shape (the reply has no body class of its own).
    /// </summary>
    static object GetAvliableMCList(Request req)
    {
        GameUnion.Msg_s2c_GetMemberListAck ack = new GameUnion.Msg_s2c_GetMemberListAck();
        List<GameUnion.MemberInfo> list = new List<GameUnion.MemberInfo>();
        Union u = Of(req);
        if (u != null)
        {
            foreach (Member m in u.members)
            {
                if (m.sp == req.player)
                    continue;
                GameUnion.MemberInfo mi = Info(m);
                mi.mercenary = Array.ConvertAll(m.mercenary, mc => mc != null && !mc.guard ? mc : null);
                list.Add(mi);
            }
        }
        ack.members = list.ToArray();
        return ack;
    }

    /// <summary>
    /// The lands are the levels with open != 0; each starts free.
    /// </summary>
    static Dictionary<int, Land> Lands(GameServer server)
    {
        State state = StateOf(server);
        if (state.lands == null)
        {
            state.lands = new Dictionary<int, Land>();
            foreach (config_level row in server.tables.Get<config_level>("config_level"))
            {
                if (row.open != 0)
                {
                    Land land = new Land();
                    land.id = row.id;
                    state.lands[row.id] = land;
                }
            }
        }
        return state.lands;
    }

    static Land LandOf(Request req, int id)
    {
        Land land;
        return Lands(req.server).TryGetValue(id, out land) ? land : null;
    }

    static void Unguard(GameServer server, GameUnion.MercenaryInfo mc)
    {
        if (mc == null)
            return;
        foreach (Land land in Lands(server).Values)
        {
            int i = Array.IndexOf(land.cards, mc);
            if (i >= 0)
                land.cards[i] = null;
        }
        mc.guard = false;
        mc.level_id = 0;
    }

    static string Time(DateTime t)
    {
        return t == default(DateTime) ? string.Empty : t.ToString("yyyy-MM-dd HH:mm:ss");
    }

    static GameWorld.LvInfo LvInfo(Land land)
    {
        GameWorld.LvInfo info = new GameWorld.LvInfo();
        info.level_id = land.id;
        if (land.owner != null)
        {
            info.owner_union_id = land.owner.obj.id;
            info.owner_union_name = (string)land.owner.obj["name"];
            info.owner_union_icon = (string)land.owner.obj["icon"];
            info.owner_occupy_time = Time(land.occupy);
        }
        if (land.declared != null)
        {
            info.declared_war_union_id = land.declared.obj.id;
            info.declared_war_union_name = (string)land.declared.obj["name"];
            info.declared_war_union_icon = (string)land.declared.obj["icon"];
            info.declared_war_time = Time(land.declare_time);
            info.declare_war_end = true;
        }
        info.declare_war_gold = WarGold * (land.wars + 1);
        info.declare_war_gold_next = WarGold * (land.wars + 2);
        return info;
    }

    static object GetLevelInfo(Request req)
    {
        int[] ids = req.Body<GameWorld.Msg_c2s_GetLevelInfo>().level_ids ?? new int[0];
        GameWorld.Msg_s2c_GetLevelInfoAck ack = new GameWorld.Msg_s2c_GetLevelInfoAck();
        Union u = Of(req);
        List<GameWorld.LvInfo> list = new List<GameWorld.LvInfo>();
        DateTime first = DateTime.MaxValue;
        foreach (int id in ids)
        {
            Land land = LandOf(req, id);
            if (land == null)
                continue;
            list.Add(LvInfo(land));
            if (u != null && land.owner == u)
            {
                ack.my_territory_count++;
                if (land.occupy < first)
                    first = land.occupy;
            }
            if (u != null && land.declared == u)
                ack.my_declare_war_count++;
        }
        ack.my_max_occupy_time = first == DateTime.MaxValue ? string.Empty : Time(first);
        ack.owner = list.ToArray();
        return ack;
    }

    static object GetLevelDetailInfo(Request req)
    {
        Land land = LandOf(req, req.Body<GameWorld.Msg_c2s_GetLevelDetailInfo>().level_id);
        GameWorld.Msg_s2c_GetLevelDetailInfoAck ack = new GameWorld.Msg_s2c_GetLevelDetailInfoAck();
        if (land == null)
            return ack;
        ack.SimpleInfo = LvInfo(land);
        ack.declare_man = land.declare_man == null ? null : SocialRequests.Player(land.declare_man);
        ack.cards = land.cards;
        return ack;
    }

    /// <summary>
    /// The strength of a side: the levels of the mercenaries it fights with.
    /// </summary>
    static int Strength(IEnumerable<GameUnion.MercenaryInfo> mcs)
    {
        int s = 0;
        foreach (GameUnion.MercenaryInfo mc in mcs)
        {
            if (mc != null)
                s += mc.card.level;
        }
        return s;
    }

    /// <summary>
    /// War costs the union the land's price and is fought at once: the attacker's barracks
    /// against the land's defenders; the stronger takes the land, the defender keeps it on a tie.
    /// </summary>
    static object DeclareWar(Request req)
    {
        GameWorld.Msg_c2s_DeclareWar body = req.Body<GameWorld.Msg_c2s_DeclareWar>();
        GameWorld.Msg_s2c_DeclareWarAck ack = new GameWorld.Msg_s2c_DeclareWarAck();
        Union u = Of(req);
        Land land = LandOf(req, body.level_id);
        if (u == null)
            ack.error = "error_union_not_found";
        else if (MemberOf(u, req.player).level < (int)GameUnion.LevelType.Colonel)
            ack.error = "error_union_no_right";
        else if (land == null)
            ack.error = "error_union_no_land";
        else if (land.owner == u)
            ack.error = "error_union_own_land";
        else if (u.obj.Int("gold") < WarGold * (land.wars + 1))
            ack.error = "error_gold_not_enough";
        if (ack.error != null)
            return ack;
        u.obj["gold"] = u.obj.Int("gold") - WarGold * (land.wars + 1);
        land.wars++;
        land.declared = u;
        land.declare_man = req.player;
        land.declare_time = DateTime.Now;
        List<GameUnion.MercenaryInfo> attackers = new List<GameUnion.MercenaryInfo>();
        foreach (Member m in u.members)
            attackers.AddRange(Array.FindAll(m.mercenary, mc => mc != null && !mc.guard));
        if (Strength(attackers) > Strength(land.cards))
        {
            foreach (GameUnion.MercenaryInfo mc in land.cards)
                Unguard(req.server, mc);
            land.owner = u;
            land.occupy = DateTime.Now;
        }
        Sync(req, u);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The land's map as the union sees it: its defenders by place, a JSON array of MercenaryInfo.
    /// </summary>
    static object CheckUnionMap(Request req)
    {
        Land land = LandOf(req, req.Body<GameWorld.Msg_c2s_CheckUnionMap>().level_id);
        GameWorld.Msg_s2c_CheckUnionMapAck ack = new GameWorld.Msg_s2c_CheckUnionMapAck();
        ack.error = land == null ? "error_union_no_land" : string.Empty;
        ack.map = land == null ? null : Encoding.UTF8.GetBytes(fastJSON.JSON.ToJSON(land.cards));
        return ack;
    }

    /// <summary>
    /// A mercenary of the union guards a land the union holds; its owner or an officer places it.
    /// </summary>
    static object SendMercenaryToLevel(Request req)
    {
        GameUnion.Msg_c2s_SendMercenaryToLevel body = req.Body<GameUnion.Msg_c2s_SendMercenaryToLevel>();
        GameUnion.Msg_s2c_SendMercenaryToLevelAck ack = new GameUnion.Msg_s2c_SendMercenaryToLevelAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Soldier);
        if (ack.error != null)
            return ack;
        Land land = LandOf(req, body.level_id);
        Member owner = u.members.Find(m => Array.Exists(m.mercenary, mc => mc != null && mc.card.id == body.card_id));
        if (land == null || land.owner != u)
            ack.error = "error_union_no_land";
        else if (body.pos_index < 0 || body.pos_index >= Defenders || land.cards[body.pos_index] != null)
            ack.error = "error_union_pos";
        else if (owner == null)
            ack.error = "error_union_no_mercenary";
        else if (owner.sp != req.player && MemberOf(u, req.player).level < (int)GameUnion.LevelType.Colonel)
            ack.error = "error_union_no_right";
        if (ack.error != null)
            return ack;
        GameUnion.MercenaryInfo info = Array.Find(owner.mercenary, mc => mc != null && mc.card.id == body.card_id);
        Unguard(req.server, info);
        info.guard = true;
        info.level_id = land.id;
        land.cards[body.pos_index] = info;
        ack.error = string.Empty;
        ack.mc = info;
        return ack;
    }

    static object CancelMercenaryFromLevel(Request req)
    {
        GameUnion.Msg_c2s_CancelMercenaryFromLevel body = req.Body<GameUnion.Msg_c2s_CancelMercenaryFromLevel>();
        GameUnion.Msg_s2c_CancelMercenaryFromLevelAck ack = new GameUnion.Msg_s2c_CancelMercenaryFromLevelAck();
        Union u = Of(req);
        ack.error = Right(req, u, GameUnion.LevelType.Soldier);
        if (ack.error != null)
            return ack;
        Land land = LandOf(req, body.level_id);
        GameUnion.MercenaryInfo info = land != null && body.pos_index >= 0 && body.pos_index < Defenders ? land.cards[body.pos_index] : null;
        Member owner = info == null ? null : u.members.Find(m => Array.IndexOf(m.mercenary, info) >= 0);
        if (info == null || owner == null)
            ack.error = "error_union_no_mercenary";
        else if (owner.sp != req.player && MemberOf(u, req.player).level < (int)GameUnion.LevelType.Colonel)
            ack.error = "error_union_no_right";
        if (ack.error != null)
            return ack;
        Unguard(req.server, info);
        ack.error = string.Empty;
        ack.mc = info;
        return ack;
    }
}
