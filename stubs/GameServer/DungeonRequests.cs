// Part of the stand-in game server: the dungeons' answers (activity dungeons, super mirror, the
// world boss, relics, sweeping and resetting a campaign level).
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// A campaign level is swept (W 20) once it has three stars, for its power and one sweep ticket
/// (item 41), giving the level's gold, exp and one random pick of its drops; an elite level counts
/// its daily battles, which a reset (P 53) clears for diamonds. An activity is open from the level
/// of its first difficulty; each has ACTIVITY_MAX_BATTLE_COUNT battles a day plus those bought
/// (P 55) with diamonds, up to the VIP row's allowance. Entering (P 44) takes a battle and builds
/// the map as the campaign's battle does; a win (P 60) marks the difficulty passed and gives its
/// server-only keys exp and drops, which a sweep (P 95) then gives for a battle and a ticket.
/// The world boss is one for the whole server (the world table's server-only boss_* keys): an
/// attack deals the team's attack, raised a tenth a buff, and gives a tenth of it in gold; then the
/// player waits boss_cd seconds, or pays to reset it; auto attack, paid once, attacks whenever the
/// player asks for the boss and the cooldown is over.
/// A relic level (config_wk) is fought in order for a key (item 13): the stronger side wins (the
/// sum of hp times attack of each side's cards; the enemies are "card,level" entries). A win
/// clears it (wk_state 1, wk_count + 1), gives its gold and holds a mystery badge, one pick of
/// its badges pool; a reset (diamonds) uncovers all levels, and a sweep clears again those cleared
/// before, giving their gold and drops.
/// A super mirror level (the chosen card's mirror_level_id) takes one of the day's battles
/// (mirror_battle_count, more bought with diamonds up to the VIP row's allowance); its enemies are
/// the row's server-only enemyGroup, fought on a GameMapMirrorLevel; a win gives one pick of the
/// row's prob_item_1..3. A bless (once, its row's diamonds) opens sweeping: P 75 outside a battle
/// sweeps the last level won, for a battle and a sweep ticket, answered with P 97.
/// </summary>
public static class DungeonRequests
{
    public const int SweepTicket = 41;
    static readonly Random random = new Random();
    static readonly Dictionary<ServerPlayer, int> activityEntered = new Dictionary<ServerPlayer, int>();
    static readonly Dictionary<ServerPlayer, HashSet<int>> activityPassed = new Dictionary<ServerPlayer, HashSet<int>>();

    public static void Register(GameServer server)
    {
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_SweepLevel, SweepLevel);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BuyLevelTicket, BuyLevelTicket);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_CheckActivityLevel, CheckActivityLevel);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_SweepKeJi, IsSweep);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BuyActivityTicket, BuyActivityTicket);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMt_s2c_OnPassActivityKeJi, SweepActivity);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_EnterActivityLevel, EnterActivityLevel);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_PassActivityLevel, PassActivityLevel);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetBossInfo, GetBossInfo);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_AttackBoss, AttackBoss);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_AddBuff, AddBuff);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ResetCD, ResetCD);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_autoAttackBoss, AutoAttackBoss);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_WK_Battle, WKBattle);
        On(server, ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetWKReward, GetWKReward);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_SweepWK, SweepWK);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_ResetWK, ResetWK);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BuyYaoShiWk, BuyYaoShiWK);
        On(server, ClassType.GameMirrorSystem, (int)GameMirrorSystem.MsgType.eMT_c2s_SetBlessLevel, SetBlessLevel);
        On(server, ClassType.GameMirrorSystem, (int)GameMirrorSystem.MsgType.eMT_c2s_BuyBattleTicket, BuyBattleTicket);
        On(server, ClassType.GameMirrorSystem, (int)GameMirrorSystem.MsgType.eMT_c2s_Battle, MirrorBattle);
        On(server, ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_PassMirrorLevel, PassMirrorLevel);
    }

    static void On(GameServer server, int classType, int msgType, GameServer.Handler handler)
    {
        server.On(classType, msgType, req => { NewDay(req); return handler(req); });
    }

    /// <summary>
    /// The day's counters start again on a new day (the day of the last dungeon request is kept
    /// in the player): the activity dungeons' battles and buys, the mirror's battles, buys and
    /// bless, the relics' resets.
    /// </summary>
    static void NewDay(Request req)
    {
        ServerObject p = req.player != null ? req.player.Player : null;
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        if (p == null || p.Get<string>("dungeon_day") == today)
        {
            return;
        }
        bool first = p["dungeon_day"] == null;
        p["dungeon_day"] = today;
        if (first)
        {
            return;
        }
        int[] battles = p.Get<int[]>("activity_battle_count");
        for (int i = 0; i < battles.Length; i++)
        {
            battles[i] = 0;
            p.Get<int[]>("activity_buy_count")[i] = 0;
            SyncActivity(req, i + 1);
        }
        ServerObject mirror = Mirror(req.player);
        mirror["battle_left_count"] = WorldKey(req.server.tables, "mirror_battle_count");
        mirror["buy_ticket_count"] = 0;
        mirror["bless_level"] = 0;
        req.player.Changed(mirror);
        p["reset_count_today"] = 0;
        req.player.Changed(p);
    }

    /// <summary>
    /// A table row with every key, the server-only ones too.
    /// </summary>
    public static ServerObject Keys(Tables tables, string table, int id)
    {
        List<object> rows = (List<object>)tables.Parsed(table);
        ServerObject o = new ServerObject(id, 0);
        foreach (KeyValuePair<string, object> kv in (Dictionary<string, object>)rows[id - 1])
        {
            List<object> l = kv.Value as List<object>;
            o[kv.Key] = l != null ? l.ConvertAll(Convert.ToInt32).ToArray() : kv.Value;
        }
        return o;
    }

    /// <summary>
    /// One random pick of the row's drops, 0 drops nothing.
    /// </summary>
    static int[] Drop(ServerObject keys)
    {
        return BattleRequests.Drop(keys.Get<int[]>("drops") ?? new int[0]);
    }

    static object SweepLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GameWorld.Msg_c2s_SweepLevel body = req.Body<GameWorld.Msg_c2s_SweepLevel>();
        GameWorld.Msg_s2c_SweepLevelAck ack = new GameWorld.Msg_s2c_SweepLevelAck();
        Tables tables = req.server.tables;
        config_level lv = tables.Row<config_level>("config_level", body.levelId);
        ServerObject p = sp.Player;
        if (lv == null)
        {
            ack.result = "error_level_not_exist";
        }
        else if (p.Get<int[]>("score")[lv.id - 1] < 3)
        {
            ack.result = "error_level_not_three_star";
        }
        else if (sp.Item(GamePlayer.ITEM_PWOER_ID) < lv.power)
        {
            ack.result = "error_not_enough_power";
        }
        else if (lv.difficulty == 1 && p.Get<int[]>("count")[lv.id - 1] >= tables.world.instance_elite_max_battle_count)
        {
            ack.result = "error_no_battle_count";
        }
        else if (!sp.Pay(SweepTicket, 1))
        {
            ack.result = "error_not_enough_sweep_ticket";
        }
        if (ack.result != null)
        {
            return ack;
        }
        ack.result = string.Empty;
        ServerObject keys = Keys(tables, "config_level", lv.id);
        sp.AddItem(GamePlayer.ITEM_PWOER_ID, -lv.power);
        ack.gold = keys.Int("gold");
        sp.AddItem(GamePlayer.ITEM_GOLD_ID, ack.gold);
        ack.exp = keys.Int("exp");
        ack.items = Drop(keys);
        ack.ext_items = new int[0];
        Reward(req, ack.exp, ack.items);
        p.Get<int[]>("count")[lv.id - 1] += 1;
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncScore, BattleRequests.Score(p, lv.id));
        return ack;
    }

    /// <summary>
    /// Gives the exp (with the commander rows' power of each level gained) and the items.
    /// </summary>
    static void Reward(Request req, int exp, int[] items)
    {
        BattleRequests.GainExp(req.server.tables, req.player, exp);
        foreach (int item in items)
        {
            req.player.AddItem(item, 1);
        }
        BattleRequests.SyncExpLevel(req);
    }

    static object BuyLevelTicket(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_BuyLevelTicket body = req.Body<GamePlayer.Msg_c2s_BuyLevelTicket>();
        GamePlayer.Msg_s2c_BuyLevelTicketAck ack = new GamePlayer.Msg_s2c_BuyLevelTicketAck();
        ack.level_id = body.level_id;
        Tables tables = req.server.tables;
        if (tables.Row<config_level>("config_level", body.level_id) == null)
        {
            ack.error = "error_level_not_exist";
            return ack;
        }
        ServerObject p = sp.Player;
        int[] reset = p.Get<int[]>("level_reset_count");
        int[] costs = tables.world.instance_elite_buy_cost;
        int cost = costs[Math.Min(reset[body.level_id - 1], costs.Length - 1)];
        if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, cost))
        {
            ack.error = "error_not_enough_diamond";
            return ack;
        }
        p.Get<int[]>("count")[body.level_id - 1] = 0;
        reset[body.level_id - 1] += 1;
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncScore, BattleRequests.Score(p, body.level_id));
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The activity's difficulties, in table order (the client takes them as consecutive ids).
    /// </summary>
    static List<config_activity_level> Levels(Tables tables, int activityId)
    {
        return tables.Get<config_activity_level>("config_activity_level").FindAll(l => l.activityId == activityId);
    }

    static bool Open(Request req, int activityId)
    {
        List<config_activity_level> levels = Levels(req.server.tables, activityId);
        return levels.Count > 0 && req.player.Player.Int("level") >= levels[0].level;
    }

    static void SyncActivity(Request req, int activityId)
    {
        ServerObject p = req.player.Player;
        GamePlayer.Msg_s2c_SyncActivity sync = new GamePlayer.Msg_s2c_SyncActivity();
        sync.activity_id = activityId;
        sync.count = p.Get<int[]>("activity_battle_count")[activityId - 1];
        sync.buy_count = p.Get<int[]>("activity_buy_count")[activityId - 1];
        sync.open_state = p.Get<bool[]>("activity_open_state")[activityId - 1];
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncActivity, sync);
    }

    static int BattlesLeft(ServerObject p, int activityId)
    {
        return GamePlayer.ACTIVITY_MAX_BATTLE_COUNT + p.Get<int[]>("activity_buy_count")[activityId - 1] - p.Get<int[]>("activity_battle_count")[activityId - 1];
    }

    static HashSet<int> Passed(ServerPlayer sp)
    {
        HashSet<int> passed;
        if (!activityPassed.TryGetValue(sp, out passed))
        {
            activityPassed[sp] = passed = new HashSet<int>();
        }
        return passed;
    }

    static object CheckActivityLevel(Request req)
    {
        GamePlayer.Msg_s2c_CheckActivityLevelAck ack = new GamePlayer.Msg_s2c_CheckActivityLevelAck();
        bool[] state = req.player.Player.Get<bool[]>("activity_open_state");
        List<int> open = new List<int>();
        for (int i = 0; i < state.Length; i++)
        {
            state[i] = Open(req, i + 1);
            SyncActivity(req, i + 1);
            if (state[i])
            {
                open.Add(i + 1);
            }
        }
        ack.error = string.Empty;
        ack.openActivityLevelIds = open.ToArray();
        return ack;
    }

    static object IsSweep(Request req)
    {
        GamePlayer.Msg_c2s_SweepKeJi body = req.Body<GamePlayer.Msg_c2s_SweepKeJi>();
        GamePlayer.Msy_s2c_Issweep ack = new GamePlayer.Msy_s2c_Issweep();
        int[] ids = body.activity_level_id ?? new int[0];
        ack.isSweep = new bool[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ack.isSweep[i] = Passed(req.player).Contains(ids[i]);
        }
        req.ackType = (int)GamePlayer.MsgType.eMt_s2c_IsSweep;
        return ack;
    }

    static object BuyActivityTicket(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_BuyActivityTicket body = req.Body<GamePlayer.Msg_c2s_BuyActivityTicket>();
        GamePlayer.Msg_s2c_BuyActivityTicketAck ack = new GamePlayer.Msg_s2c_BuyActivityTicketAck();
        ack.activity_id = body.activity_id;
        Tables tables = req.server.tables;
        int[] bought = sp.Player.Get<int[]>("activity_buy_count");
        config_vip vip = EconomyRequests.Vip(req);
        if (body.activity_id < 1 || body.activity_id > bought.Length)
        {
            ack.error = "error_activity_not_exist";
        }
        else if (bought[body.activity_id - 1] >= vip.buy_activity_count_everyday)
        {
            ack.error = "error_no_buy_count";
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, tables.world.activity_buy_cost))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            bought[body.activity_id - 1] += 1;
            ack.error = string.Empty;
            ack.buy_count = bought[body.activity_id - 1];
        }
        return ack;
    }

    static object SweepActivity(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_s2c_OnPassActivityKeJi body = req.Body<GamePlayer.Msg_s2c_OnPassActivityKeJi>();
        GamePlayer.Msg_s2c_PassActivityLevelAck ack = new GamePlayer.Msg_s2c_PassActivityLevelAck();
        ack.activity_level_id = body.activity_level_id;
        req.ackType = (int)GamePlayer.MsgType.eMt_s2c_OnPassActivityKeJi;
        Tables tables = req.server.tables;
        config_activity_level al = tables.Row<config_activity_level>("config_activity_level", body.activity_level_id);
        if (al == null || !Passed(sp).Contains(al.id))
        {
            ack.error = "error_level_not_passed";
        }
        else if (BattlesLeft(sp.Player, al.activityId) <= 0)
        {
            ack.error = "error_no_battle_count";
        }
        else if (!sp.Pay(SweepTicket, 1))
        {
            ack.error = "error_not_enough_sweep_ticket";
        }
        if (ack.error != null)
        {
            return ack;
        }
        sp.Player.Get<int[]>("activity_battle_count")[al.activityId - 1] += 1;
        SyncActivity(req, al.activityId);
        Win(req, al, ack, null);
        return ack;
    }

    /// <summary>
    /// The difficulty's exp and the items: a battle's, those its enemies carried; a sweep's, one
    /// pick of its drops.
    /// </summary>
    static void Win(Request req, config_activity_level al, GamePlayer.Msg_s2c_PassActivityLevelAck ack, int[] items)
    {
        ServerObject keys = Keys(req.server.tables, "config_activity_level", al.id);
        ack.error = string.Empty;
        ack.result = true;
        ack.exp = keys.Int("exp");
        ack.items = items ?? Drop(keys);
        Reward(req, ack.exp, ack.items);
    }

    static object EnterActivityLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_EnterActivityLevel body = req.Body<GamePlayer.Msg_c2s_EnterActivityLevel>();
        GamePlayer.Msg_s2c_EnterActivityLevelAck ack = new GamePlayer.Msg_s2c_EnterActivityLevelAck();
        Tables tables = req.server.tables;
        config_activity_level al = tables.Row<config_activity_level>("config_activity_level", body.activity_level_id);
        List<long> team = BattleRequests.Team(sp, body.group);
        if (al == null)
        {
            ack.error = "error_level_not_exist";
        }
        else if (!Open(req, al.activityId) || sp.Player.Int("level") < al.level)
        {
            ack.error = "error_activity_not_open";
        }
        else if (BattlesLeft(sp.Player, al.activityId) <= 0)
        {
            ack.error = "error_no_battle_count";
        }
        else if (team.Count == 0)
        {
            ack.error = "error_group_empty";
        }
        if (ack.error != null)
        {
            return ack;
        }
        int[] count = sp.Player.Get<int[]>("activity_battle_count");
        count[al.activityId - 1] += 1;
        SyncActivity(req, al.activityId);
        activityEntered[sp] = al.id;
        BattleRequests.drops[sp] = new List<int>();
        config_level lv = new config_level();
        lv.id = al.id;
        lv.enemyGroup1 = al.enemyGroup;
        ServerObject keys = Keys(tables, "config_activity_level", al.id);
        ack.error = string.Empty;
        ack.activity_id = al.activityId;
        ack.count = count[al.activityId - 1];
        ack.scene = Encoding.UTF8.GetBytes(ServerPlayer.Document(BattleRequests.Map(req, lv, team, ClassType.GameMapActivity, keys.Get<int[]>("drops"))));
        return ack;
    }

    static object PassActivityLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_PassActivityLevel body = req.Body<GamePlayer.Msg_c2s_PassActivityLevel>();
        GamePlayer.Msg_s2c_PassActivityLevelAck ack = new GamePlayer.Msg_s2c_PassActivityLevelAck();
        int id;
        if (!activityEntered.TryGetValue(sp, out id) || (body.activity_level_id != 0 && body.activity_level_id != id))
        {
            ack.error = "error_level_not_entered";
            return ack;
        }
        activityEntered.Remove(sp);
        ack.activity_level_id = id;
        if (!body.result)
        {
            ack.error = string.Empty;
            return ack;
        }
        Passed(sp).Add(id);
        Win(req, req.server.tables.Row<config_activity_level>("config_activity_level", id), ack, BattleRequests.drops[sp].ToArray());
        return ack;
    }

    class Boss
    {
        public int hp;
        public int maxhp;
        public DateTime end;
        public readonly Dictionary<ServerPlayer, int> damage = new Dictionary<ServerPlayer, int>();
        public readonly Dictionary<ServerPlayer, long[]> team = new Dictionary<ServerPlayer, long[]>();
        public readonly Dictionary<ServerPlayer, DateTime> cd = new Dictionary<ServerPlayer, DateTime>();
        public readonly Dictionary<ServerPlayer, int> buff = new Dictionary<ServerPlayer, int>();
    }

    static readonly Dictionary<GameServer, Boss> bosses = new Dictionary<GameServer, Boss>();

    public static int WorldKey(Tables tables, string key)
    {
        return Convert.ToInt32(((Dictionary<string, object>)tables.Parsed("config_world"))[key]);
    }

    /// <summary>
    /// The boss of the server; a new one comes once the last one's time is over.
    /// </summary>
    static Boss TheBoss(Request req)
    {
        Boss boss;
        if (!bosses.TryGetValue(req.server, out boss) || DateTime.Now >= boss.end)
        {
            boss = new Boss();
            boss.hp = boss.maxhp = WorldKey(req.server.tables, "boss_hp");
            boss.end = DateTime.Now.AddSeconds(WorldKey(req.server.tables, "boss_time"));
            bosses[req.server] = boss;
        }
        return boss;
    }

    /// <summary>
    /// Whether the boss of the server is up: the main screen's boss flag (P 49).
    /// </summary>
    public static bool BossAlive(Request req)
    {
        return TheBoss(req).hp > 0;
    }

    static double Cooldown(Boss boss, ServerPlayer sp)
    {
        DateTime cd;
        return boss.cd.TryGetValue(sp, out cd) && cd > DateTime.Now ? (cd - DateTime.Now).TotalSeconds : 0;
    }

    static object GetBossInfo(Request req)
    {
        ServerPlayer sp = req.player;
        Boss boss = TheBoss(req);
        object auto = sp.Player["autoAttackBoss"];
        if (auto is bool && (bool)auto && Cooldown(boss, sp) == 0 && boss.hp > 0)
        {
            Attack(req, boss, sp.Player.Get<long[]>("groups"));
        }
        GameWorld.Msg_s2c_GetBossInfoAck ack = new GameWorld.Msg_s2c_GetBossInfoAck();
        ack.error = string.Empty;
        ack.boss_hp = boss.hp;
        ack.boss_maxhp = boss.maxhp;
        List<KeyValuePair<ServerPlayer, int>> rank = new List<KeyValuePair<ServerPlayer, int>>(boss.damage);
        rank.Sort((a, b) => b.Value.CompareTo(a.Value));
        ack.rank = new GameWorld.PlayerDamageInfo[rank.Count];
        for (int i = 0; i < rank.Count; i++)
        {
            ServerPlayer other = rank[i].Key;
            GameWorld.PlayerDamageInfo d = new GameWorld.PlayerDamageInfo();
            d.player = SocialRequests.Player(other);
            d.damage = rank[i].Value;
            d.cards = new CardInfo[6];
            long[] team = boss.team[other];
            for (int c = 0; c < team.Length && c < 6; c++)
            {
                ServerObject card = other.Get(team[c]);
                if (card != null)
                {
                    d.cards[c] = new CardInfo();
                    d.cards[c].id = card.id;
                    d.cards[c].baseId = card.Int("baseId");
                    d.cards[c].level = card.Int("level");
                    d.cards[c].star = card.Int("star");
                    d.cards[c].fc = BattleRequests.Atk(req.server.tables, card);
                }
            }
            ack.rank[i] = d;
            if (other == sp)
            {
                ack.my_rank = i + 1;
                ack.my_damage = d.damage;
            }
        }
        ack.my_cd = (float)Cooldown(boss, sp);
        int buff;
        boss.buff.TryGetValue(sp, out buff);
        ack.my_buff = string.Format("+{0}%", buff * 10);
        ack.time_left = (float)(boss.end - DateTime.Now).TotalSeconds;
        return ack;
    }

    /// <summary>
    /// The team's attack, raised a tenth a buff, no more than the hp left; a tenth of it in gold.
    /// </summary>
    static int Attack(Request req, Boss boss, long[] group)
    {
        ServerPlayer sp = req.player;
        Tables tables = req.server.tables;
        List<long> team = BattleRequests.Team(sp, group);
        int atk = 0;
        foreach (long id in team)
        {
            atk += BattleRequests.Atk(tables, sp.Get(id));
        }
        int buff;
        boss.buff.TryGetValue(sp, out buff);
        int damage = Math.Min(boss.hp, atk * (10 + buff) / 10);
        boss.hp -= damage;
        int total;
        boss.damage.TryGetValue(sp, out total);
        boss.damage[sp] = total + damage;
        boss.team[sp] = team.ToArray();
        boss.cd[sp] = DateTime.Now.AddSeconds(WorldKey(tables, "boss_cd"));
        sp.AddItem(GamePlayer.ITEM_GOLD_ID, damage / 10);
        return damage / 10;
    }

    static object AttackBoss(Request req)
    {
        GameWorld.Msg_c2s_AttackBoss body = req.Body<GameWorld.Msg_c2s_AttackBoss>();
        GameWorld.Msg_s2c_AttackBossAck ack = new GameWorld.Msg_s2c_AttackBossAck();
        Boss boss = TheBoss(req);
        if (boss.hp <= 0)
        {
            ack.error = "error_boss_dead";
        }
        else if (Cooldown(boss, req.player) > 0)
        {
            ack.error = "error_boss_cd";
        }
        else
        {
            ack.error = string.Empty;
            ack.gold = Attack(req, boss, body.group);
        }
        return ack;
    }

    static object AddBuff(Request req)
    {
        GameWorld.Msg_s2c_AddBuffAck ack = new GameWorld.Msg_s2c_AddBuffAck();
        Boss boss = TheBoss(req);
        int buff;
        boss.buff.TryGetValue(req.player, out buff);
        if (buff >= WorldKey(req.server.tables, "boss_buff_max"))
        {
            ack.error = "error_boss_buff_max";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, WorldKey(req.server.tables, "boss_buff_cost")))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            boss.buff[req.player] = buff + 1;
            ack.error = string.Empty;
            ack.success = true;
        }
        return ack;
    }

    static object ResetCD(Request req)
    {
        GameWorld.Msg_s2c_ResetCDAck ack = new GameWorld.Msg_s2c_ResetCDAck();
        Boss boss = TheBoss(req);
        if (Cooldown(boss, req.player) == 0)
        {
            ack.error = "error_boss_no_cd";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, WorldKey(req.server.tables, "boss_reset_cd_cost")))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            boss.cd.Remove(req.player);
            ack.error = string.Empty;
        }
        return ack;
    }

    static object AutoAttackBoss(Request req)
    {
        GameWorld.Msg_s2c_AutoAttackBossAck ack = new GameWorld.Msg_s2c_AutoAttackBossAck();
        ServerObject p = req.player.Player;
        object auto = p["autoAttackBoss"];
        if (auto is bool && (bool)auto)
        {
            ack.error = string.Empty;
        }
        else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, WorldKey(req.server.tables, "boss_auto_cost")))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            p["autoAttackBoss"] = true;
            p["autoAttackBossCostDimond"] = true;
            req.player.Changed(p);
            ack.error = string.Empty;
        }
        return ack;
    }

    static readonly Dictionary<ServerPlayer, int> badges = new Dictionary<ServerPlayer, int>();

    /// <summary>
    /// A side's strength: the sum of each card's max hp times its attack, at its level.
    /// </summary>
    static long Strength(Tables tables, int baseId, int level, int star)
    {
        config_card row = tables.Row<config_card>("config_card", baseId);
        double rate = 1 + (star - 1) * tables.world.card_star_hp_rate;
        return (long)((row.maxHp1 + (level - 1) * row.maxHp2) * rate * (row.atk1 + (level - 1) * row.atk2) * rate);
    }

    static void SyncWK(Request req, int level)
    {
        GamePlayer.Msg_s2c_SyncWKLevelState sync = new GamePlayer.Msg_s2c_SyncWKLevelState();
        sync.level = level;
        sync.state = req.player.Player.Get<int[]>("wk_state")[level - 1];
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncWKLevelState, sync);
    }

    static object WKBattle(Request req)
    {
        ServerPlayer sp = req.player;
        GameWorld.Msg_c2s_WK_Battle body = req.Body<GameWorld.Msg_c2s_WK_Battle>();
        GameWorld.Msg_s2c_WK_BattleAck ack = new GameWorld.Msg_s2c_WK_BattleAck();
        Tables tables = req.server.tables;
        int[] state = sp.Player.Get<int[]>("wk_state");
        ack.level = body.level;
        long team = 0;
        foreach (long id in BattleRequests.Team(sp, body.group))
        {
            ServerObject card = sp.Get(id);
            team += Strength(tables, card.Int("baseId"), card.Int("level"), card.Int("star"));
        }
        if (body.level < 1 || body.level > state.Length || state[body.level - 1] != 0 || Array.IndexOf(state, 0) != body.level - 1)
        {
            ack.error = "error_level_not_open";
        }
        else if (team == 0)
        {
            ack.error = "error_group_empty";
        }
        else if (!sp.Pay(GamePlayer.ITEM_ID_YS, 1))
        {
            ack.error = "error_not_enough_key";
        }
        if (ack.error != null)
        {
            return ack;
        }
        long enemys = 0;
        foreach (string entry in tables.Row<config_wk>("config_wk", body.level).enemys.Split('|'))
        {
            int[] f = Array.ConvertAll(entry.Split(','), int.Parse);
            enemys += Strength(tables, f[0], f[1], 1);
        }
        ack.error = string.Empty;
        if (team > enemys)
        {
            state[body.level - 1] = 1;
            sp.Player.Get<int[]>("wk_count")[body.level - 1] += 1;
            ServerObject keys = Keys(tables, "config_wk", body.level);
            sp.AddItem(GamePlayer.ITEM_GOLD_ID, keys.Int("gold"));
            int[] pool = keys.Get<int[]>("badges") ?? new int[0];
            ack.items = pool.Length > 0;
            if (ack.items)
            {
                badges[sp] = body.level;
            }
            sp.Changed(sp.Player);
            SyncWK(req, body.level);
        }
        return ack;
    }

    static object GetWKReward(Request req)
    {
        ServerPlayer sp = req.player;
        GameWorld.Msg_c2s_GetWKReward body = req.Body<GameWorld.Msg_c2s_GetWKReward>();
        GameWorld.Msg_s2c_GetWKRewardAck ack = new GameWorld.Msg_s2c_GetWKRewardAck();
        int level;
        if (!badges.TryGetValue(sp, out level) || level != body.level)
        {
            ack.error = "error_no_wk_reward";
            return ack;
        }
        badges.Remove(sp);
        ServerObject keys = Keys(req.server.tables, "config_wk", level);
        int[] pool = keys.Get<int[]>("badges");
        ack.error = string.Empty;
        ack.gold = keys.Int("badge_gold");
        ack.items = new int[] { pool[random.Next(pool.Length)] };
        sp.AddItem(GamePlayer.ITEM_GOLD_ID, ack.gold);
        sp.AddItem(ack.items[0], 1);
        return ack;
    }

    static object SweepWK(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_s2c_SweepWKAck ack = new GamePlayer.Msg_s2c_SweepWKAck();
        int[] state = sp.Player.Get<int[]>("wk_state");
        int[] count = sp.Player.Get<int[]>("wk_count");
        Dictionary<int, int> items = new Dictionary<int, int>();
        for (int i = 0; i < state.Length; i++)
        {
            if (state[i] != 0)
            {
                continue;
            }
            if (count[i] == 0)
            {
                break;
            }
            state[i] = 1;
            ServerObject keys = Keys(req.server.tables, "config_wk", i + 1);
            int gold = keys.Int("gold");
            items[GamePlayer.ITEM_GOLD_ID] = (items.ContainsKey(GamePlayer.ITEM_GOLD_ID) ? items[GamePlayer.ITEM_GOLD_ID] : 0) + gold;
            foreach (int item in Drop(keys))
            {
                items[item] = (items.ContainsKey(item) ? items[item] : 0) + 1;
            }
            ack.sweep_now_level = i + 1;
            SyncWK(req, i + 1);
        }
        if (ack.sweep_now_level == 0)
        {
            ack.error = "error_nothing_to_sweep";
            return ack;
        }
        foreach (KeyValuePair<int, int> kv in items)
        {
            sp.AddItem(kv.Key, kv.Value);
        }
        ack.error = string.Empty;
        ack.item_ids = new List<int>(items.Keys).ToArray();
        ack.item_counts = new List<int>(items.Values).ToArray();
        sp.Changed(sp.Player);
        return ack;
    }

    static object ResetWK(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_s2c_ResetWKAck ack = new GamePlayer.Msg_s2c_ResetWKAck();
        int[] state = sp.Player.Get<int[]>("wk_state");
        if (Array.IndexOf(state, 1) < 0)
        {
            ack.error = "error_nothing_to_reset";
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, WorldKey(req.server.tables, "wk_reset_cost")))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            for (int i = 0; i < state.Length; i++)
            {
                state[i] = 0;
                SyncWK(req, i + 1);
            }
            sp.Player["reset_count_today"] = sp.Player.Int("reset_count_today") + 1;
            sp.Changed(sp.Player);
            ack.error = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// wk_key_count keys for wk_key_cost diamonds, no more than the commander row's maxYs.
    /// </summary>
    static object BuyYaoShiWK(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_s2c_BuyYaoShiAck ack = new GamePlayer.Msg_s2c_BuyYaoShiAck();
        Tables tables = req.server.tables;
        int add = WorldKey(tables, "wk_key_count");
        if (sp.Item(GamePlayer.ITEM_ID_YS) + add > tables.Row<config_commander>("config_commander", sp.Player.Int("level")).maxYs)
        {
            ack.error = "error_key_max";
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, WorldKey(tables, "wk_key_cost")))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            sp.AddItem(GamePlayer.ITEM_ID_YS, add);
            ack.error = string.Empty;
        }
        return ack;
    }

    static readonly Dictionary<ServerPlayer, int> mirrorEntered = new Dictionary<ServerPlayer, int>();
    static readonly Dictionary<ServerPlayer, int> mirrorWon = new Dictionary<ServerPlayer, int>();

    static ServerObject Mirror(ServerPlayer sp)
    {
        return sp.Get(sp.Player.Link("MirrorSystem"));
    }

    static object SetBlessLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GameMirrorSystem.Msg_c2s_SetBlessLevel body = req.Body<GameMirrorSystem.Msg_c2s_SetBlessLevel>();
        GameMirrorSystem.Msg_s2c_SetBlessLevelAck ack = new GameMirrorSystem.Msg_s2c_SetBlessLevelAck();
        ServerObject mirror = Mirror(sp);
        config_mirror_bless bless = req.server.tables.Row<config_mirror_bless>("config_mirror_bless", body.level);
        if (bless == null || mirror.Int("bless_level") != 0)
        {
            ack.error = "error_bless_level";
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, bless.diamond))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            mirror["bless_level"] = body.level;
            sp.Changed(mirror);
            ack.error = string.Empty;
        }
        return ack;
    }

    static object BuyBattleTicket(Request req)
    {
        ServerPlayer sp = req.player;
        GameMirrorSystem.Msg_s2c_BuyBattleTicketAck ack = new GameMirrorSystem.Msg_s2c_BuyBattleTicketAck();
        Tables tables = req.server.tables;
        ServerObject mirror = Mirror(sp);
        int bought = mirror.Int("buy_ticket_count");
        int[] costs = tables.world.mirror_system_buy_ticket_cost;
        if (bought >= costs.Length || bought >= EconomyRequests.Vip(req).buy_mirror_level_count_everyday)
        {
            ack.error = "error_no_buy_count";
        }
        else if (!sp.Pay(GamePlayer.ITEM_DIAMOND_ID, costs[bought]))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            mirror["buy_ticket_count"] = bought + 1;
            mirror["battle_left_count"] = mirror.Int("battle_left_count") + 1;
            sp.Changed(mirror);
            ack.error = string.Empty;
        }
        return ack;
    }

    static object MirrorBattle(Request req)
    {
        ServerPlayer sp = req.player;
        GameMirrorSystem.Msg_c2s_Battle body = req.Body<GameMirrorSystem.Msg_c2s_Battle>();
        GameMirrorSystem.Msg_s2c_BattleAck ack = new GameMirrorSystem.Msg_s2c_BattleAck();
        Tables tables = req.server.tables;
        ServerObject mirror = Mirror(sp);
        ServerObject card = sp.Get(body.card);
        config_card row = card != null && card.type == ClassType.GameCard ? tables.Row<config_card>("config_card", card.Int("baseId")) : null;
        List<long> team = BattleRequests.Team(sp, body.group);
        if (row == null || row.type == 0 || row.mirror_level_id == 0)
        {
            ack.result = "error_level_not_exist";
        }
        else if (mirror.Int("battle_left_count") <= 0)
        {
            ack.result = "error_no_battle_count";
        }
        else if (team.Count == 0)
        {
            ack.result = "error_group_empty";
        }
        if (ack.result != null)
        {
            return ack;
        }
        mirror["battle_left_count"] = mirror.Int("battle_left_count") - 1;
        sp.Changed(mirror);
        mirrorEntered[sp] = row.mirror_level_id;
        BattleRequests.drops[sp] = new List<int>();
        config_level lv = new config_level();
        lv.id = row.mirror_level_id;
        lv.enemyGroup1 = Keys(tables, "config_mirror_level", row.mirror_level_id).Get<string>("enemyGroup");
        List<ServerObject> objects = BattleRequests.Map(req, lv, team, ClassType.GameMapMirrorLevel, new int[0]);
        // The mirror map keeps no reserve: its enemies stand on the map from the start.
        ServerObject map = objects[0];
        List<long> actors = new List<long>(map.Get<long[]>("actors"));
        actors.AddRange(map.Get<long[]>("enemys"));
        map["actors"] = actors.ToArray();
        map["enemys"] = new long[0];
        ack.result = string.Empty;
        ack.scene = ServerPlayer.Document(objects);
        return ack;
    }

    static int[] MirrorItems(Tables tables, int level)
    {
        config_mirror_level row = tables.Row<config_mirror_level>("config_mirror_level", level);
        List<int> pool = new List<int>(new int[] { row.prob_item_1, row.prob_item_2, row.prob_item_3 }).FindAll(i => i != 0);
        return pool.Count > 0 ? new int[] { pool[random.Next(pool.Count)] } : new int[0];
    }

    static object PassMirrorLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_PassMirrorLevel body = req.Body<GamePlayer.Msg_c2s_PassMirrorLevel>();
        GamePlayer.Msg_s2c_PassMirrorLevelAck ack = new GamePlayer.Msg_s2c_PassMirrorLevelAck();
        Tables tables = req.server.tables;
        int level;
        if (mirrorEntered.TryGetValue(sp, out level))
        {
            mirrorEntered.Remove(sp);
            ack.error = string.Empty;
            ack.items = new int[0];
            if (body.win)
            {
                mirrorWon[sp] = level;
                ack.items = MirrorItems(tables, level);
            }
        }
        else
        {
            req.ackType = (int)GamePlayer.MsgType.eMT_s2c_SweepMirrorLevelAck;
            ServerObject mirror = Mirror(sp);
            if (!mirrorWon.TryGetValue(sp, out level))
            {
                ack.error = "error_level_not_passed";
            }
            else if (mirror.Int("bless_level") < tables.world.mirror_saodan_min_zhufu_value)
            {
                ack.error = "error_bless_level";
            }
            else if (mirror.Int("battle_left_count") <= 0)
            {
                ack.error = "error_no_battle_count";
            }
            else if (!sp.Pay(SweepTicket, 1))
            {
                ack.error = "error_not_enough_sweep_ticket";
            }
            if (ack.error != null)
            {
                return ack;
            }
            mirror["battle_left_count"] = mirror.Int("battle_left_count") - 1;
            sp.Changed(mirror);
            ack.error = string.Empty;
            ack.items = MirrorItems(tables, level);
        }
        foreach (int item in ack.items)
        {
            sp.AddItem(item, 1);
        }
        return ack;
    }
}
