// Part of the stand-in game server: the campaign battle's answers (enter a level, pass a level).
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// W 18 builds the battle's map document from the player's team, the level's enemy waves and its
/// story scripts (the row's server-only key scripts); P 58 settles it: score, count and power, then
/// gold, exp and card exp from the level's row (its server-only keys gold, exp, card_exp) and the
/// items the enemies carried, one random pick each from the row's drops (0 drops nothing). A battle
/// is settled once: a repeated P 58 gets the same answer again.
/// </summary>
public static class BattleRequests
{
    // Battle objects live on the client beside the player's, whose ids count up from 1000.
    static long nextMapId = 1000000000;
    static readonly Random random = new Random();
    static readonly Dictionary<ServerPlayer, int> entered = new Dictionary<ServerPlayer, int>();
    static readonly Dictionary<ServerPlayer, long[]> teams = new Dictionary<ServerPlayer, long[]>();
    public static readonly Dictionary<ServerPlayer, List<int>> drops = new Dictionary<ServerPlayer, List<int>>();
    static readonly Dictionary<ServerPlayer, GamePlayer.Msg_s2c_PassLevelAck> settled = new Dictionary<ServerPlayer, GamePlayer.Msg_s2c_PassLevelAck>();

    public const int Width = 8;
    public const int Height = 8;

    public static void Register(GameServer server)
    {
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_EnterLevel, EnterLevel);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_PassLevel, PassLevel);
    }

    static object EnterLevel(Request req)
    {
        ServerPlayer sp = req.player;
        if (sp == null || sp.Player == null)
        {
            return null;
        }
        GameWorld.Msg_c2s_EnterLevel body = req.Body<GameWorld.Msg_c2s_EnterLevel>();
        GameWorld.Msg_s2c_EnterLevelAck ack = new GameWorld.Msg_s2c_EnterLevelAck();
        Tables tables = req.server.tables;
        config_level lv = tables.Row<config_level>("config_level", body.levelId);
        if (lv == null)
        {
            ack.result = "error_level_not_exist";
            return ack;
        }
        int[] score = sp.Player.Get<int[]>("score");
        if (score[lv.id - 1] == 0 && !PreviousCleared(tables, score, lv))
        {
            ack.result = "error_level_not_open";
            return ack;
        }
        if (sp.Item(GamePlayer.ITEM_PWOER_ID) < lv.power)
        {
            ack.result = "error_not_enough_power";
            return ack;
        }
        // An elite level's battles of the day, counted on a win as a sweep counts them.
        if (lv.difficulty == 1 && sp.Player.Get<int[]>("count")[lv.id - 1] >= tables.world.instance_elite_max_battle_count)
        {
            ack.result = "error_no_battle_count";
            return ack;
        }
        List<long> team = Team(sp, body.group);
        if (team.Count == 0)
        {
            ack.result = "error_group_empty";
            return ack;
        }
        // A robot hired from the union (the popup's sixth slot) fights beside the team for its
        // price in gold.
        KeyValuePair<ServerPlayer, long> hired = UnionRequests.Mercenaries(req.server, sp).Find(mc => Array.IndexOf(body.group ?? new long[0], mc.Value) >= 0);
        if (hired.Key != null && !sp.Pay(GamePlayer.ITEM_GOLD_ID, hired.Key.Get(hired.Value).Int("level") * 100))
        {
            ack.result = "error_gold_not_enough";
            return ack;
        }

        entered[sp] = lv.id;
        teams[sp] = team.ToArray();
        drops[sp] = new List<int>();
        settled.Remove(sp);
        ack.result = string.Empty;
        ack.static_map = lv.staticMap;
        ack.map = Encoding.UTF8.GetBytes(ServerPlayer.Document(Map(req, lv, team, hired: hired)));
        return ack;
    }

    /// <summary>
    /// The ids of the group that are cards of the player's, in order.
    /// </summary>
    public static List<long> Team(ServerPlayer sp, long[] group)
    {
        List<long> team = new List<long>();
        foreach (long id in group ?? new long[0])
        {
            ServerObject card = sp.Get(id);
            if (card != null && card.type == ClassType.GameCard)
            {
                team.Add(id);
            }
        }
        return team;
    }

    /// <summary>
    /// A level is open once the one before it of the same difficulty, in table order, is cleared;
    /// the first of each difficulty is always open.
    /// </summary>
    static bool PreviousCleared(Tables tables, int[] score, config_level lv)
    {
        List<config_level> levels = tables.Get<config_level>("config_level");
        for (int i = lv.id - 2; i >= 0; i--)
        {
            if (levels[i].difficulty == lv.difficulty)
            {
                return score[i] > 0;
            }
        }
        return true;
    }

    /// <summary>
    /// The map first, then one GameCharactor a team card, then one GameEnemy an entry of
    /// enemyGroup1 and enemyGroup2 ("monster,level,card,star"); the player's side is group 1.
    /// The dungeons' battles give their own map class and drops pool; a hired robot comes last,
    /// with a copy of its card.
    /// </summary>
    public static List<ServerObject> Map(Request req, config_level lv, List<long> team, int type = ClassType.GameMapFB, int[] pool = null, KeyValuePair<ServerPlayer, long> hired = default)
    {
        ServerPlayer sp = req.player;
        Tables tables = req.server.tables;
        List<ServerObject> list = new List<ServerObject>();
        ServerObject map = new ServerObject(nextMapId++, type);
        list.Add(map);

        Board(map, new List<object> { Group(1, 0, sp.Player.Get<string>("name")), Group(2, 1, "enemy") }, 1);
        map["level"] = lv.id;
        map["scripts"] = DungeonRequests.Keys(tables, "config_level", lv.id).Get<int[]>("scripts") ?? new int[0];

        List<long> actors = new List<long>();
        for (int i = 0; i < team.Count; i++)
        {
            ServerObject card = sp.Get(team[i]);
            ServerObject c = Charactor(sp, tables, card, 1, i, nextMapId++);
            c["card"] = card.id;
            list.Add(c);
            actors.Add(c.id);
        }
        if (hired.Key != null)
        {
            ServerObject card = hired.Key.Get(hired.Value);
            ServerObject c = Charactor(hired.Key, tables, card, 1, team.Count, nextMapId++);
            c["card"] = PvpRequests.Copy(hired.Key, card, list, card.id);
            list.Add(c);
            actors.Add(c.id);
        }
        map["actors"] = actors.ToArray();

        List<long> enemys = new List<long>();
        pool = pool ?? DungeonRequests.Keys(tables, "config_level", lv.id).Get<int[]>("drops") ?? new int[0];
        string[] waves = { lv.enemyGroup1, lv.enemyGroup2 };
        for (int w = 0; w < waves.Length; w++)
        {
            string[] entries = (waves[w] ?? string.Empty).Split('|', StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < entries.Length; i++)
            {
                int[] f = Array.ConvertAll(entries[i].Split(','), int.Parse);
                config_card row = tables.Row<config_card>("config_card", f[2]);
                ServerObject e = new ServerObject(nextMapId++, ClassType.GameEnemy);
                // The second wave has no cell: it is summoned where GameEnemy.OnSummon finds room.
                Place(e, w == 0 ? Width - 2 : 0, w == 0 ? 2 + i : 0, 3);
                e["hp"] = (int)((row.maxHp1 + (f[1] - 1) * row.maxHp2) * (1 + (f[3] - 1) * tables.world.card_star_hp_rate));
                e["sp"] = row.sp;
                e["group_id"] = 2;
                e["monster"] = f[0];
                e["card"] = f[2];
                e["level"] = f[1];
                e["star"] = f[3];
                int[] items = Drop(pool);
                e["items"] = items;
                drops[sp].AddRange(items);
                list.Add(e);
                enemys.Add(e.id);
            }
        }
        map["enemys"] = enemys.ToArray();
        return list;
    }

    /// <summary>
    /// A battle map's board: its groups, the camp whose turn is first, Width by Height cells, all
    /// passable.
    /// </summary>
    public static void Board(ServerObject map, List<object> groups, int camp)
    {
        map["groups"] = groups;
        map["Tuns"] = 1;
        map["width"] = Width;
        map["height"] = Height;
        map["PlayCamp"] = camp;
        int[] pass = new int[Width * Height];
        for (int i = 0; i < pass.Length; i++)
        {
            pass[i] = 1;
        }
        map["passtable"] = pass;
    }

    /// <summary>
    /// The GameCharactor of a team's card, the index-th of its group's column (group 1 on the
    /// left, facing right), with the card's full hp.
    /// </summary>
    public static ServerObject Charactor(ServerPlayer sp, Tables tables, ServerObject card, int group, int index, long id)
    {
        config_card row = tables.Row<config_card>("config_card", card.Int("baseId"));
        ServerObject c = new ServerObject(id, ClassType.GameCharactor);
        Place(c, group == 1 ? 2 : Width - 1, 2 + index, group == 1 ? 1 : 3);
        c["hp"] = MaxHp(sp, tables, card, row);
        c["sp"] = row.sp;
        c["group_id"] = group;
        return c;
    }

    /// <summary>
    /// One random pick of the pool, 0 drops nothing.
    /// </summary>
    public static int[] Drop(int[] pool)
    {
        int item = pool.Length > 0 ? pool[random.Next(pool.Length)] : 0;
        return item != 0 ? new int[] { item } : new int[0];
    }

    public static Dictionary<string, object> Group(int id, int groupId, string name)
    {
        Dictionary<string, object> g = new Dictionary<string, object>();
        g["id"] = id;
        g["group_id"] = groupId;
        g["name"] = name;
        g["icon"] = string.Empty;
        return g;
    }

    public static void Place(ServerObject o, int x, int y, int d)
    {
        o["x"] = x;
        o["y"] = y;
        o["d"] = d;
    }

    /// <summary>
    /// GameCard.maxhp: the level's and star's base, plus each learnt skill's share of it.
    /// </summary>
    public static int MaxHp(ServerPlayer sp, Tables tables, ServerObject card, config_card row)
    {
        int r = (int)((row.maxHp1 + (card.Int("level") - 1) * row.maxHp2) * (1 + (card.Int("star") - 1) * tables.world.card_star_hp_rate));
        int total = r;
        ServerObject driver = sp.Get(card.Link("driver"));
        long[] skills = { card.Link("skill1"), card.Link("skill2"), driver != null ? driver.Link("skill1") : 0, driver != null ? driver.Link("skill2") : 0 };
        foreach (long id in skills)
        {
            ServerObject s = sp.Get(id);
            config_skill skill = s != null ? tables.Row<config_skill>("config_skill", s.Int("baseId")) : null;
            if (skill != null && (bool)s["learn"])
            {
                total += (int)(r * skill.maxhpF);
            }
        }
        return total;
    }

    /// <summary>
    /// GameCard's attack: the level's and star's base.
    /// </summary>
    public static int Atk(Tables tables, ServerObject card)
    {
        config_card row = tables.Row<config_card>("config_card", card.Int("baseId"));
        return (int)((row.atk1 + (card.Int("level") - 1) * row.atk2) * (1 + (card.Int("star") - 1) * tables.world.card_star_atk_rate));
    }

    static object PassLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_c2s_PassLevel body = req.Body<GamePlayer.Msg_c2s_PassLevel>();
        GamePlayer.Msg_s2c_PassLevelAck ack;
        int levelId;
        if (!entered.TryGetValue(sp, out levelId) || (body.level_id != 0 && body.level_id != levelId))
        {
            ack = new GamePlayer.Msg_s2c_PassLevelAck();
            ack.error = "error_level_not_entered";
            return ack;
        }
        ServerObject p = sp.Player;
        if (settled.TryGetValue(sp, out ack))
        {
            req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncScore, Score(p, levelId));
            return ack;
        }
        Tables tables = req.server.tables;
        config_level lv = tables.Row<config_level>("config_level", levelId);
        ServerObject keys = DungeonRequests.Keys(tables, "config_level", levelId);
        ack = new GamePlayer.Msg_s2c_PassLevelAck();
        ack.error = string.Empty;
        ack.level_id = levelId;
        ack.star = body.result ? Math.Max(1, Math.Min(3, body.star)) : 0;
        ack.cards = new long[0];
        ack.items = new int[0];
        if (body.result)
        {
            int[] score = p.Get<int[]>("score");
            score[levelId - 1] = Math.Max(score[levelId - 1], ack.star);
            p.Get<int[]>("count")[levelId - 1] += 1;
            int[] items = sp.Package.Get<int[]>("items");
            items[GamePlayer.ITEM_PWOER_ID - 1] = Math.Max(0, items[GamePlayer.ITEM_PWOER_ID - 1] - lv.power);
            ack.gold = keys.Int("gold");
            items[0] += ack.gold;
            ack.items = drops[sp].ToArray();
            foreach (int item in ack.items)
            {
                items[item - 1] += 1;
            }
            ack.player_exp = keys.Int("exp");
            GainExp(tables, sp, ack.player_exp);
            ack.exp = keys.Int("card_exp");
            ack.cards = teams[sp];
            foreach (long id in ack.cards)
            {
                CardExp(tables, sp.Get(id), ack.exp, tables.Row<config_commander>("config_commander", p.Int("level")).maxCard);
            }
        }
        settled[sp] = ack;

        // The score and exp frames go out before the objects' syncs, so the client sees the level
        // change (and opens the level-up popup on the main screen).
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncScore, Score(p, levelId));
        if (body.result)
        {
            SyncExpLevel(req);
            foreach (long id in ack.cards)
            {
                sp.Changed(sp.Get(id));
            }
        }
        return ack;
    }

    public static GamePlayer.Msg_s2c_SyncScore Score(ServerObject p, int levelId)
    {
        GamePlayer.Msg_s2c_SyncScore s = new GamePlayer.Msg_s2c_SyncScore();
        s.levelId = levelId;
        s.score = p.Get<int[]>("score")[levelId - 1];
        s.count = p.Get<int[]>("count")[levelId - 1];
        s.reset = p.Get<int[]>("level_reset_count")[levelId - 1];
        return s;
    }

    /// <summary>
    /// The player levels up at config_commander[level - 1].exp, keeping what is over, up to the
    /// table's last row. Each level gained adds the power of the commander row left
    /// (LevelupControl shows the power before as power less that row's addPower).
    /// </summary>
    public static void GainExp(Tables tables, ServerPlayer sp, int gain)
    {
        ServerObject p = sp.Player;
        List<config_commander> rows = tables.Get<config_commander>("config_commander");
        int level = p.Int("level");
        int exp = p.Int("exp") + gain;
        while (level < rows.Count && exp >= rows[level - 1].exp)
        {
            exp -= rows[level - 1].exp;
            sp.Package.Get<int[]>("items")[GamePlayer.ITEM_PWOER_ID - 1] += rows[level - 1].addPower;
            level++;
        }
        p["level"] = level;
        p["exp"] = exp;
    }

    /// <summary>
    /// Tells the client the exp and level GainExp left (P 22), before the player's and the
    /// package's syncs carry them, so that it sees the level change; the new level's functions open.
    /// </summary>
    public static void SyncExpLevel(Request req)
    {
        ServerPlayer sp = req.player;
        GamePlayer.Msg_s2c_SyncExpLevel sync = new GamePlayer.Msg_s2c_SyncExpLevel();
        sync.exp = sp.Player.Int("exp");
        sync.level = sp.Player.Int("level");
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncExpLevel, sync);
        sp.Changed(sp.Player);
        sp.Changed(sp.Package);
        req.server.builder.OpenStates(sp);
    }

    /// <summary>
    /// A card levels up at config_cardexp[level - 1].type1, no higher than the player's
    /// config_commander maxCard (GameCard.maxLevel).
    /// </summary>
    static void CardExp(Tables tables, ServerObject card, int gain, int maxLevel)
    {
        List<config_cardexp> rows = tables.Get<config_cardexp>("config_cardexp");
        int level = card.Int("level");
        int exp = card.Int("exp") + gain;
        while (level < maxLevel && level <= rows.Count && exp >= rows[level - 1].type1)
        {
            exp -= rows[level - 1].type1;
            level++;
        }
        card["level"] = level;
        card["exp"] = exp;
    }
}
