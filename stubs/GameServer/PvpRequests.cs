// Part of the stand-in game server: player against player, the ranked arena (W 38-47, 59, 95, 129), the real-time arena (A 0/4/6 and its map) and wave defense (W 36, MAP 0, P 40).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// The ranked arena: every role has a rank, given in the order the roles were made the first time
/// anyone asks. A fight is decided plainly: the team whose cards' stats weigh more (GameCard.fc's
/// weights) wins, a tie holds for the defender. Its video is written as the actions the client
/// plays: each of the losers strikes once, then the winners strike each loser down. A won fight
/// against a better rank swaps the two ranks. Both players get a GameArenaLog (scene and video,
/// for replays). Fights a day are world.arena_max_battle_count plus the ones bought; after a fight
/// the cooldown runs for the world's server-only arena_battle_cd seconds.
/// </summary>
public static class PvpRequests
{
    // The copies of the cards that a battle's document carries, beside the campaign's map ids.
    static long nextBattleId = 2000000000;

    public static void Register(GameServer server)
    {
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetArenaInfo, GetArenaInfo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ArenaGetOpponent, GetOpponent);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ArenaBattle, ArenaBattle);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ArenaGetRank, GetRank);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ArenaCheckLog, CheckLog);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_PlayVideo, PlayVideo);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ResetJJC_CD, ResetCD);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_BuyAreanFightNum, BuyFightNum);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_EnterDefense, EnterDefense);
        server.On(ClassType.GameMapDefense, (int)GameMapDefense.MsgType.eMT_c2s_BattleResult, DefenseResult);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GetDefReward, GetDefReward);
        server.On(ClassType.ClassType_GameArenaMember, (int)GameArenaMember.MsgType.eMT_c2s_Start, Start);
        server.On(ClassType.ClassType_GameArenaMember, (int)GameArenaMember.MsgType.eMT_c2s_Ready, Ready);
        server.On(ClassType.ClassType_GameArenaMember, (int)GameArenaMember.MsgType.eMT_c2s_Leave, Leave);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_Move, Move);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_Skill, Skill);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_ActionEnd, Wait);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_Back, Back);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_AutoBattle, AutoBattle);
        server.On(ClassType.GameMapArena2, (int)GameMapArena2.MsgType.eMT_c2s_ExitMap, ExitMap);
        server.Closed += Closed;
    }

    static ServerObject Arena(ServerPlayer sp)
    {
        return sp.Get(sp.Player.Link("ArenaMember"));
    }

    /// <summary>
    /// Every role gets a rank, after the ones ranked, in the order the roles were made.
    /// </summary>
    static List<ServerPlayer> Ranking(GameServer server)
    {
        List<ServerPlayer> roles = new List<ServerPlayer>(SocialRequests.Players(server));
        roles.Sort((a, b) => a.Player.id.CompareTo(b.Player.id));
        int last = 0;
        foreach (ServerPlayer sp in roles)
        {
            last = Math.Max(last, Arena(sp).Int("rank"));
        }
        foreach (ServerPlayer sp in roles)
        {
            if (Arena(sp).Int("rank") == 0)
            {
                Arena(sp)["rank"] = ++last;
                sp.Changed(Arena(sp));
            }
        }
        roles.Sort((a, b) => Arena(a).Int("rank").CompareTo(Arena(b).Int("rank")));
        return roles;
    }

    /// <summary>
    /// The day's count starts again on a new day; the cooldown is synced as the seconds left.
    /// </summary>
    static void Refresh(ServerPlayer sp)
    {
        ServerObject arena = Arena(sp);
        if (arena.Int("day") != DateTime.Now.DayOfYear)
        {
            arena["day"] = DateTime.Now.DayOfYear;
            arena["battleCountToday"] = 0;
        }
        double left = (new DateTime(arena["cdEnd"] == null ? 0L : (long)arena["cdEnd"]) - DateTime.Now).TotalSeconds;
        arena["battleCD"] = Math.Max(0, Math.Ceiling(left));
        sp.Changed(arena);
    }

    static long[] Team(ServerPlayer sp, long[] group)
    {
        List<long> team = new List<long>();
        foreach (long id in group ?? new long[0])
        {
            ServerObject card = sp.Get(id);
            if (card != null && card.type == ClassType.GameCard && !team.Contains(id))
            {
                team.Add(id);
            }
        }
        return team.ToArray();
    }

    /// <summary>
    /// GameCard.fc from the card's row, level and star.
    /// </summary>
    static int Fc(ServerPlayer sp, Tables tables, ServerObject card)
    {
        config_card row = tables.Row<config_card>("config_card", card.Int("baseId"));
        float atk = (row.atk1 + (card.Int("level") - 1) * row.atk2) * (1 + (card.Int("star") - 1) * tables.world.card_star_atk_rate);
        ServerObject skill2 = sp.Get(card.Link("skill2"));
        return (int)(BattleRequests.MaxHp(sp, tables, card, row) * 0.17f + atk + (row.eva + row.hit) * 0.15f + row.critical * 0.03f
            + (row.pdef + row.mdef) * 0.15f + row.sp * 10 + (skill2 != null ? skill2.Int("level") : 0) * 25);
    }

    static ArenaMemberInfo Info(ServerPlayer sp, Tables tables)
    {
        ServerObject p = sp.Player;
        ServerObject arena = Arena(sp);
        ArenaMemberInfo info = new ArenaMemberInfo();
        info.id = p.id;
        info.name = p.Get<string>("name");
        info.icon = p.Get<string>("icon");
        info.level = p.Int("level");
        info.rank = arena.Int("rank");
        info.winCount = arena.Int("winCount");
        info.score = arena.Int("score");
        info.battleCD = Convert.ToSingle(arena["battleCD"] ?? 0);
        info.battleCountToday = arena.Int("battleCountToday");
        info.cards = Array.ConvertAll(Team(sp, arena.Get<long[]>("cards")), id => Card(sp, tables, id));
        return info;
    }

    static object GetArenaInfo(Request req)
    {
        Ranking(req.server);
        Refresh(req.player);
        GameWorld.Msg_s2c_GetArenaAck ack = new GameWorld.Msg_s2c_GetArenaAck();
        ack.arenaMember = Info(req.player, req.server.tables);
        return ack;
    }

    /// <summary>
    /// Five roles from five ranks above the player, those below it filling the rest.
    /// </summary>
    static object GetOpponent(Request req)
    {
        List<ServerPlayer> ranking = Ranking(req.server);
        int at = ranking.IndexOf(req.player);
        List<ArenaMemberInfo> opponents = new List<ArenaMemberInfo>();
        for (int i = Math.Max(0, at - 5); i < ranking.Count && opponents.Count < 5; i++)
        {
            if (i != at)
            {
                Refresh(ranking[i]);
                opponents.Add(Info(ranking[i], req.server.tables));
            }
        }
        GameWorld.Msg_s2c_GetOpponentAck ack = new GameWorld.Msg_s2c_GetOpponentAck();
        ack.opponents = opponents.ToArray();
        return ack;
    }

    static object GetRank(Request req)
    {
        List<ServerPlayer> ranking = Ranking(req.server);
        List<ArenaMemberInfo> data = new List<ArenaMemberInfo>();
        for (int i = 0; i < ranking.Count && i < 10; i++)
        {
            data.Add(Info(ranking[i], req.server.tables));
        }
        GameWorld.Msg_s2c_GetRank ack = new GameWorld.Msg_s2c_GetRank();
        ack.data = data.ToArray();
        return ack;
    }

    static object ArenaBattle(Request req)
    {
        ServerPlayer sp = req.player;
        Tables tables = req.server.tables;
        GameWorld.Msg_c2s_Battle body = req.Body<GameWorld.Msg_c2s_Battle>();
        GameWorld.Msg_s2c_BattleAck ack = new GameWorld.Msg_s2c_BattleAck();
        ack.reward_itemId = new int[0];
        ack.reward_itemNum = new int[0];
        List<ServerPlayer> ranking = Ranking(req.server);
        ServerPlayer target = ranking.Find(o => o.Player.id == body.op);
        ServerObject arena = Arena(sp);
        Refresh(sp);
        long[] team = Team(sp, body.group);
        if (target == null || target == sp)
        {
            ack.result = "error_arena_no_target";
        }
        else if (team.Length == 0)
        {
            ack.result = "error_group_empty";
        }
        else if (arena.Int("battleCountToday") >= tables.world.arena_max_battle_count + sp.Player.Int("buyAreanFightNum"))
        {
            ack.result = "error_arena_no_count";
        }
        else if (Convert.ToDouble(arena["battleCD"]) > 0)
        {
            ack.result = "error_arena_cd";
        }
        if (ack.result != null)
        {
            return ack;
        }
        ack.result = string.Empty;
        ServerObject targetArena = Arena(target);
        Refresh(target);
        long[] targetTeam = Team(target, targetArena.Get<long[]>("cards"));
        int power = 0, targetPower = 0;
        foreach (long id in team)
        {
            power += Fc(sp, tables, sp.Get(id));
        }
        foreach (long id in targetTeam)
        {
            targetPower += Fc(target, tables, target.Get(id));
        }
        bool victory = power > targetPower;

        List<ServerObject> scene = new List<ServerObject>();
        ServerObject map = new ServerObject(nextBattleId++, ClassType.GameMapArena);
        scene.Add(map);
        List<ServerObject> side = Side(sp, tables, team, 1, scene);
        List<ServerObject> targetSide = Side(target, tables, targetTeam, 2, scene);
        Map(map, scene, sp.Player.Get<string>("name"), target.Player.Get<string>("name"));
        ack.scene = ServerPlayer.Document(scene);
        ack.video = Video(tables, victory ? side : targetSide, victory ? targetSide : side, victory ? 0 : 1);

        int rank = arena.Int("rank"), targetRank = targetArena.Int("rank");
        int shift = 0;
        if (victory && targetRank < rank)
        {
            arena["rank"] = targetRank;
            targetArena["rank"] = rank;
            shift = rank - targetRank;
        }
        arena["battleCountToday"] = arena.Int("battleCountToday") + 1;
        arena["cdEnd"] = DateTime.Now.AddSeconds(DungeonRequests.WorldKey(tables, "arena_battle_cd")).Ticks;
        if (victory)
        {
            arena["winCount"] = arena.Int("winCount") + 1;
        }
        int medals = DungeonRequests.WorldKey(tables, victory ? "arena_win_medal" : "arena_lose_medal");
        if (medals > 0)
        {
            sp.AddItem(GamePlayer.ITEM_MEDAL_ID, medals);
            ack.reward_itemId = new int[] { GamePlayer.ITEM_MEDAL_ID };
            ack.reward_itemNum = new int[] { medals };
        }

        foreach (ServerPlayer owner in new ServerPlayer[] { sp, target })
        {
            AddLog(req, owner, Log(owner, sp, target, victory, shift, ack.scene, ack.video, owner == sp));
        }
        req.server.Push(target, 0, -1, null);
        return ack;
    }

    /// <summary>
    /// A fight's GameArenaLog of the owner's: both sides, the date, the result and the replay.
    /// </summary>
    public static ServerObject Log(ServerPlayer owner, ServerPlayer attacker, ServerPlayer target, bool victory, int rankShift, string scene, string video, bool check)
    {
        ServerObject log = owner.Create(ClassType.ClassType_GameArenaLog);
        log["attackerName"] = attacker.Player.Get<string>("name");
        log["attackerIcon"] = attacker.Player.Get<string>("icon");
        log["attackerLevel"] = attacker.Player.Int("level");
        log["targetName"] = target.Player.Get<string>("name");
        log["targetIcon"] = target.Player.Get<string>("icon");
        log["targetLevel"] = target.Player.Int("level");
        log["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        log["victory"] = victory;
        log["rankShift"] = rankShift;
        log["scene"] = scene;
        log["video"] = video;
        log["check"] = check;
        return log;
    }

    /// <summary>
    /// The log is created, then added by A 8; the member's sync (whose logs hold it) after.
    /// </summary>
    static void AddLog(Request req, ServerPlayer owner, ServerObject log)
    {
        ServerObject arena = Arena(owner);
        GameArenaMember.Msg_s2c_AddLog add = new GameArenaMember.Msg_s2c_AddLog();
        add.logId = log.id;
        req.SendTo(owner, arena.id, (int)GameArenaMember.MsgType.eMT_s2c_AddLog, add);
        List<long> logs = new List<long>(arena.Get<long[]>("logs"));
        logs.Add(log.id);
        arena["logs"] = logs.ToArray();
        Refresh(owner);
    }

    /// <summary>
    /// One side's GameCharactors, each with a copy of its card (skills and pilot too), so that a
    /// replay shows the team as it was and no live card is overwritten.
    /// </summary>
    static List<ServerObject> Side(ServerPlayer sp, Tables tables, long[] team, int group, List<ServerObject> scene)
    {
        List<ServerObject> side = new List<ServerObject>();
        for (int i = 0; i < team.Length; i++)
        {
            ServerObject card = sp.Get(team[i]);
            config_card row = tables.Row<config_card>("config_card", card.Int("baseId"));
            ServerObject c = BattleRequests.Charactor(sp, tables, card, group, i, nextBattleId++);
            c["card"] = Copy(sp, card, scene);
            c["atk"] = BattleRequests.Atk(tables, card);
            c["skill"] = row.attackSkill != 0 ? row.attackSkill : row.skill1;
            scene.Add(c);
            side.Add(c);
        }
        return side;
    }

    public static long Copy(ServerPlayer sp, ServerObject o, List<ServerObject> scene, long id = 0)
    {
        if (o == null)
        {
            return 0;
        }
        ServerObject c = new ServerObject(id != 0 ? id : nextBattleId++, o.type);
        scene.Add(c);
        foreach (KeyValuePair<string, object> kv in o.keys)
        {
            c[kv.Key] = kv.Value;
        }
        if (o.type == ClassType.GameCard)
        {
            c["owner"] = 0L;
            c["skill1"] = Copy(sp, sp.Get(o.Link("skill1")), scene);
            c["skill2"] = Copy(sp, sp.Get(o.Link("skill2")), scene);
            long driver = Copy(sp, sp.Get(o.Link("driver")), scene);
            c["driver"] = driver;
            ServerObject d = scene.Find(x => x.id == driver);
            if (d != null)
            {
                d["card"] = c.id;
                d["skill1"] = Copy(sp, sp.Get(d.Link("skill1")), scene);
                d["skill2"] = Copy(sp, sp.Get(d.Link("skill2")), scene);
            }
        }
        return c.id;
    }

    static void Map(ServerObject map, List<ServerObject> scene, string name, string targetName)
    {
        BattleRequests.Board(map, new List<object> { BattleRequests.Group(1, 0, name), BattleRequests.Group(2, 1, targetName) }, 1);
        List<long> actors = new List<long>();
        foreach (ServerObject o in scene)
        {
            if (o.type == ClassType.GameCharactor)
            {
                actors.Add(o.id);
            }
        }
        map["actors"] = actors.ToArray();
    }

    /// <summary>
    /// The actions of the fight: each loser strikes a winner for its attack (leaving it standing),
    /// then the winners, in turn, strike each loser down; then the end, won by the group_id given.
    /// </summary>
    static string Video(Tables tables, List<ServerObject> winners, List<ServerObject> losers, int winner)
    {
        List<object> actions = new List<object>();
        Dictionary<long, int> hp = new Dictionary<long, int>();
        foreach (ServerObject c in winners)
        {
            hp[c.id] = c.Int("hp");
        }
        for (int i = 0; i < losers.Count && winners.Count > 0; i++)
        {
            ServerObject target = winners[i % winners.Count];
            int damage = Math.Min(losers[i].Int("atk"), hp[target.id] - 1);
            hp[target.id] -= damage;
            actions.Add(Strike(losers[i], target, damage));
        }
        for (int i = 0; i < losers.Count && winners.Count > 0; i++)
        {
            actions.Add(Strike(winners[i % winners.Count], losers[i], losers[i].Int("hp")));
        }
        Dictionary<string, object> end = new Dictionary<string, object>();
        end["type"] = (int)battle.ActionType.BattleEnd;
        end["user"] = 0L;
        end["winner"] = winner;
        actions.Add(end);
        Dictionary<string, object> video = new Dictionary<string, object>();
        video["actions"] = actions;
        return fastJSON.JSON.ToJSON(video);
    }

    static Dictionary<string, object> Strike(ServerObject user, ServerObject target, int damage)
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        d["target"] = target.id;
        d["flag"] = (int)battle.DamageType.Damage;
        d["hp"] = damage;
        d["absorb"] = 0;
        d["sp"] = 0;
        d["en"] = 0;
        d["rage"] = 0;
        d["statePlus"] = new int[0];
        Dictionary<string, object> attack = new Dictionary<string, object>();
        attack["skillId"] = user.Int("skill");
        attack["user"] = user.id;
        attack["x"] = target.Int("x");
        attack["y"] = target.Int("y");
        attack["damages"] = new List<object> { d };
        Dictionary<string, object> a = new Dictionary<string, object>();
        a["type"] = (int)battle.ActionType.UseSkill;
        a["user"] = user.id;
        a["attack"] = attack;
        return a;
    }

    /// <summary>
    /// The player has seen every log.
    /// </summary>
    static object CheckLog(Request req)
    {
        foreach (long id in Arena(req.player).Get<long[]>("logs"))
        {
            ServerObject log = req.player.Get(id);
            log["check"] = true;
            req.player.Changed(log);
        }
        GameWorld.Msg_s2c_GetLog ack = new GameWorld.Msg_s2c_GetLog();
        ack.data = string.Empty;
        return ack;
    }

    static object PlayVideo(Request req)
    {
        ServerObject log = req.player.Get(req.Body<GameWorld.Msg_c2s_PlayVideo>().vedioId);
        GameWorld.Msg_s2c_PlayVideoAck ack = new GameWorld.Msg_s2c_PlayVideoAck();
        if (log == null || log.type != ClassType.ClassType_GameArenaLog || string.IsNullOrEmpty(log.Get<string>("video")))
        {
            ack.error = "error_video_not_exist";
            return ack;
        }
        ack.error = string.Empty;
        ack.static_map = req.server.tables.world.arena_static_map;
        ack.scene = log.Get<string>("scene");
        ack.video = log.Get<string>("video");
        ack.victory = (bool)log["victory"];
        ack.attackerName = log.Get<string>("attackerName");
        ack.attackerIcon = log.Get<string>("attackerIcon");
        ack.attackerLevel = log.Int("attackerLevel");
        ack.targetName = log.Get<string>("targetName");
        ack.targetIcon = log.Get<string>("targetIcon");
        ack.targetLevel = log.Int("targetLevel");
        return ack;
    }

    /// <summary>
    /// Ends the cooldown for the world's server-only arena_reset_cd_cost diamonds.
    /// </summary>
    static object ResetCD(Request req)
    {
        GameWorld.Msg_s2c_BuyAreanFightNumAck ack = new GameWorld.Msg_s2c_BuyAreanFightNumAck();
        ServerObject arena = Arena(req.player);
        Refresh(req.player);
        int cost = DungeonRequests.WorldKey(req.server.tables, "arena_reset_cd_cost");
        if (Convert.ToDouble(arena["battleCD"]) <= 0)
        {
            ack.error = "error_arena_no_cd";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, cost))
        {
            ack.error = "error_not_enough_diamond";
        }
        else
        {
            arena["cdEnd"] = DateTime.Now.Ticks;
            Refresh(req.player);
            ack.error = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// One more fight today for the world's server-only arena_buy_count_cost diamonds.
    /// </summary>
    static object BuyFightNum(Request req)
    {
        GameWorld.Msg_s2c_BuyAreanFightNumAck ack = new GameWorld.Msg_s2c_BuyAreanFightNumAck();
        int cost = DungeonRequests.WorldKey(req.server.tables, "arena_buy_count_cost");
        if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, cost))
        {
            ack.error = "error_not_enough_diamond";
            return ack;
        }
        req.player.Player["buyAreanFightNum"] = req.player.Player.Int("buyAreanFightNum") + 1;
        req.player.Changed(req.player.Player);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// Wave defense: one defense a day (def_id_today), open at its row's level. The map document
    /// is an empty GameMapDefense of that defense, with the robots lent in the player's union; the
    /// client builds the squad and the waves (GameMapDefense.InitCreate) and plays them, then
    /// reports the last wave passed (MAP 0), kept as the player's server-only def_pass. A wave
    /// passed gives its reward once (P 40): the config_def_level row's server-only keys gold,
    /// def_money (V coins) and items.
    /// </summary>
    static object EnterDefense(Request req)
    {
        ServerPlayer sp = req.player;
        ServerObject p = sp.Player;
        int id = req.Body<GameWorld.Msg_c2s_EnterDefense>().defenseId;
        config_defense row = req.server.tables.Row<config_defense>("config_defense", id);
        GameWorld.Msg_s2c_EnterDefenseAck ack = new GameWorld.Msg_s2c_EnterDefenseAck();
        if (row == null)
        {
            ack.error = "error_defense_not_exist";
            return ack;
        }
        if (row.level > p.Int("level"))
        {
            ack.error = "error_level_not_enough";
            return ack;
        }
        if (p.Int("def_day") != DateTime.Now.DayOfYear)
        {
            p["def_day"] = DateTime.Now.DayOfYear;
            p["def_id_today"] = 0;
        }
        if (p.Int("def_id_today") != 0 && p.Int("def_id_today") != id)
        {
            ack.error = "error_defense_today";
            return ack;
        }
        if (p.Int("def_id_today") == 0)
        {
            p["def_id_today"] = id;
            p["def_pass"] = -1;
            p["def_battle_reward"] = new bool[GamePlayer.MAX_DEF_LEVEL_COUNT];
        }
        sp.Changed(p);
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncDefense, Defense(p));

        ServerObject map = new ServerObject(nextBattleId++, ClassType.GameMapDefense);
        BattleRequests.Board(map, new List<object>(), 0);
        map["actors"] = new long[0];
        map["defense"] = id;
        map["group_index"] = 0;
        map["enemys"] = new long[0];
        req.server.shared[map.id] = map;
        // The robots the union's members lend come with the map, under their own ids, so that one
        // taken into the team (MapInfo.cards[5]) joins the battle.
        List<ServerObject> doc = new List<ServerObject> { map };
        foreach (KeyValuePair<ServerPlayer, long> mc in UnionRequests.Mercenaries(req.server, sp))
        {
            Copy(mc.Key, mc.Key.Get(mc.Value), doc, mc.Value);
        }
        ack.error = string.Empty;
        ack.map = Encoding.UTF8.GetBytes(ServerPlayer.Document(doc));
        defenseMaps[map.id] = sp;
        return ack;
    }

    static readonly Dictionary<long, ServerPlayer> defenseMaps = new Dictionary<long, ServerPlayer>();

    static GamePlayer.Msg_s2c_SyncDefense Defense(ServerObject p)
    {
        GamePlayer.Msg_s2c_SyncDefense m = new GamePlayer.Msg_s2c_SyncDefense();
        m.def_battle_count = p.Int("def_id_today");
        m.def_battle_reward = p.Get<bool[]>("def_battle_reward");
        return m;
    }

    static object DefenseResult(Request req)
    {
        ServerPlayer sp;
        if (defenseMaps.TryGetValue(req.msg.ID, out sp) && sp == req.player)
        {
            int passlevel = req.Body<GameMapDefense.Msg_c2s_BattleResult>().passlevel;
            sp.Player["def_pass"] = Math.Max(sp.Player.Int("def_pass"), passlevel);
        }
        return null;
    }

    static object GetDefReward(Request req)
    {
        ServerPlayer sp = req.player;
        ServerObject p = sp.Player;
        int n = req.Body<GamePlayer.Msg_c2s_DefGetReward>().enemyGroupNumber;
        bool[] got = p.Get<bool[]>("def_battle_reward");
        GamePlayer.Msg_s2c_DefGetRewardAck ack = new GamePlayer.Msg_s2c_DefGetRewardAck();
        ack.items = new int[0];
        List<object> rows = (List<object>)req.server.tables.Parsed("config_def_level");
        List<Dictionary<string, object>> waves = new List<Dictionary<string, object>>();
        foreach (object r in rows)
        {
            Dictionary<string, object> w = (Dictionary<string, object>)r;
            if (Convert.ToInt32(w["defId"]) == p.Int("def_id_today"))
            {
                waves.Add(w);
            }
        }
        if (n < 1 || n > waves.Count || n > got.Length || p["def_pass"] == null || n > p.Int("def_pass") + 1)
        {
            ack.error = "error_def_not_pass";
            return ack;
        }
        if (got[n - 1])
        {
            ack.error = "error_def_reward_got";
            return ack;
        }
        got[n - 1] = true;
        Dictionary<string, object> wave = waves[n - 1];
        ack.error = string.Empty;
        ack.gold = wave.ContainsKey("gold") ? Convert.ToInt32(wave["gold"]) : 0;
        ack.def_money = wave.ContainsKey("def_money") ? Convert.ToInt32(wave["def_money"]) : 0;
        ack.items = wave.ContainsKey("items") ? ((List<object>)wave["items"]).ConvertAll(Convert.ToInt32).ToArray() : new int[0];
        sp.AddItem(GamePlayer.ITEM_GOLD_ID, ack.gold);
        sp.AddItem(GamePlayer.ITEM_VB_ID, ack.def_money);
        foreach (int item in ack.items)
        {
            sp.AddItem(item, 1);
        }
        sp.Changed(p);
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncDefense, Defense(p));
        return ack;
    }

    /// <summary>
    /// The real-time arena: two players searching (A 0) are matched, both are told (A 2), and once
    /// both are ready (A 4) both get the battle document (A 5), a GameMapArena2 whose group 1 is
    /// the one who searched first, with the teams of their groups (first five). The server then
    /// applies each player's move, strike, wait and step back on their turn and pushes the action
    /// to both (MAP 0); a turn passes (AddTun) when every unit of the side has acted. A strike
    /// does the striker's attack times the skill's atkFactor. A side with no units left, or whose
    /// player leaves the map, loses (BattleEnd); the winner's member counts a win, and both get a
    /// log (A 8). Leaving before the battle puts the partner back in the queue (A 3).
    /// </summary>
    class Match
    {
        public ServerPlayer[] players = new ServerPlayer[2];
        public bool[] ready = new bool[2];
        public ServerObject map;
        public List<ServerObject> scene;
        public readonly HashSet<long> acted = new HashSet<long>();
        public readonly Dictionary<long, int[]> last = new Dictionary<long, int[]>();
        public bool over;
    }

    static readonly Dictionary<GameServer, List<ServerPlayer>> queues = new Dictionary<GameServer, List<ServerPlayer>>();
    static readonly Dictionary<ServerPlayer, DateTime> searching = new Dictionary<ServerPlayer, DateTime>();
    static readonly Dictionary<GameServer, List<double>> waits = new Dictionary<GameServer, List<double>>();
    static readonly Dictionary<ServerPlayer, Match> matches = new Dictionary<ServerPlayer, Match>();
    static readonly Dictionary<long, Match> maps = new Dictionary<long, Match>();

    static List<ServerPlayer> Queue(GameServer server)
    {
        List<ServerPlayer> q;
        if (!queues.TryGetValue(server, out q))
        {
            q = new List<ServerPlayer>();
            queues[server] = q;
        }
        return q;
    }

    static long[] RealTeam(ServerPlayer sp)
    {
        long[] groups = sp.Player.Get<long[]>("groups");
        return Team(sp, groups.Length > 5 ? groups[..5] : groups);
    }

    static object Start(Request req)
    {
        ServerPlayer sp = req.player;
        GameArenaMember.Msg_s2c_StartAck ack = new GameArenaMember.Msg_s2c_StartAck();
        List<ServerPlayer> queue = Queue(req.server);
        if (queue.Contains(sp) || matches.ContainsKey(sp))
        {
            ack.error = "error_arena_in_match";
            return ack;
        }
        if (RealTeam(sp).Length == 0)
        {
            ack.error = "error_group_empty";
            return ack;
        }
        // The average wait is that of the players matched so far.
        List<double> waited;
        if (!waits.TryGetValue(req.server, out waited))
        {
            waited = new List<double>();
            waits[req.server] = waited;
        }
        ack.error = string.Empty;
        ack.av_wait_time = waited.Count > 0 ? (float)(waited.Sum() / waited.Count) : 0;
        req.Send(req.msg.ID, req.ackType, ack);
        ServerPlayer other = queue.Find(o => o.connection != null);
        if (other == null)
        {
            queue.Add(sp);
            searching[sp] = DateTime.Now;
            return null;
        }
        queue.Remove(other);
        waited.Add((DateTime.Now - searching[other]).TotalSeconds);
        waited.Add(0);
        Match m = new Match();
        m.players[0] = other;
        m.players[1] = sp;
        matches[other] = m;
        matches[sp] = m;
        for (int i = 0; i < 2; i++)
        {
            GameArenaMember.Msg_s2c_NotifyReady notify = new GameArenaMember.Msg_s2c_NotifyReady();
            notify.target = Info(m.players[1 - i], req.server.tables);
            notify.target.cards = Array.ConvertAll(RealTeam(m.players[1 - i]), id => Card(m.players[1 - i], req.server.tables, id));
            req.SendTo(m.players[i], Arena(m.players[i]).id, (int)GameArenaMember.MsgType.eMT_s2c_NotifyReady, notify);
        }
        return null;
    }

    static CardInfo Card(ServerPlayer sp, Tables tables, long id)
    {
        ServerObject card = sp.Get(id);
        CardInfo c = new CardInfo();
        c.id = id;
        c.baseId = card.Int("baseId");
        c.level = card.Int("level");
        c.star = card.Int("star");
        c.fc = Fc(sp, tables, card);
        return c;
    }

    static object Ready(Request req)
    {
        ServerPlayer sp = req.player;
        Match m;
        GameArenaMember.Msg_s2c_ReadyAck ack = new GameArenaMember.Msg_s2c_ReadyAck();
        if (!matches.TryGetValue(sp, out m) || m.map != null)
        {
            ack.error = "error_arena_not_matched";
            return ack;
        }
        m.ready[Array.IndexOf(m.players, sp)] = true;
        if (!m.ready[0] || !m.ready[1])
        {
            return null;
        }
        Tables tables = req.server.tables;
        m.scene = new List<ServerObject>();
        m.map = new ServerObject(nextBattleId++, ClassType.GameMapArena2);
        m.scene.Add(m.map);
        Side(m.players[0], tables, RealTeam(m.players[0]), 1, m.scene);
        Side(m.players[1], tables, RealTeam(m.players[1]), 2, m.scene);
        Map(m.map, m.scene, m.players[0].Player.Get<string>("name"), m.players[1].Player.Get<string>("name"));
        m.map["defender"] = 0L;
        m.map["waitTimer"] = (double)tables.world.arena2_action_time;
        req.server.shared[m.map.id] = m.map;
        maps[m.map.id] = m;
        ack.error = string.Empty;
        ack.scene = ServerPlayer.Document(m.scene);
        foreach (ServerPlayer p in m.players)
        {
            req.SendTo(p, Arena(p).id, (int)GameArenaMember.MsgType.eMT_s2c_ReadyAck, ack);
        }
        return null;
    }

    static object Leave(Request req)
    {
        ServerPlayer sp = req.player;
        GameArenaMember.Msg_s2c_LeaveAck ack = new GameArenaMember.Msg_s2c_LeaveAck();
        Match m;
        if (Queue(req.server).Remove(sp))
        {
            ack.error = string.Empty;
        }
        else if (matches.TryGetValue(sp, out m) && m.map == null)
        {
            ack.error = string.Empty;
            ServerPlayer other = m.players[0] == sp ? m.players[1] : m.players[0];
            matches.Remove(sp);
            matches.Remove(other);
            Queue(req.server).Add(other);
            req.server.Push(other, Arena(other).id, (int)GameArenaMember.MsgType.eMT_s2c_NotifyRestart, null);
        }
        else
        {
            ack.error = "error_arena_not_in_match";
        }
        return ack;
    }

    /// <summary>
    /// The match of the map, and the requester's unit named, if it is theirs to act with now.
    /// </summary>
    static ServerObject Turn(Request req, long battler, out Match m)
    {
        if (!maps.TryGetValue(req.msg.ID, out m) || m.over)
        {
            return null;
        }
        int group = Array.IndexOf(m.players, req.player) + 1;
        ServerObject unit = m.scene.Find(o => o.id == battler && o.type == ClassType.GameCharactor);
        if (group == 0 || unit == null || unit.Int("group_id") != group || m.map.Int("PlayCamp") != group || unit.Int("hp") <= 0 || m.acted.Contains(battler))
        {
            return null;
        }
        return unit;
    }

    static void Push(Request req, Match m, Dictionary<string, object> action)
    {
        GameMapArena2.Msg_s2c_Action a = new GameMapArena2.Msg_s2c_Action();
        a.data = fastJSON.JSON.ToJSON(action);
        foreach (ServerPlayer p in m.players)
        {
            req.SendTo(p, m.map.id, (int)GameMapArena2.MsgType.eMT_s2c_Action, a);
        }
    }

    static Dictionary<string, object> Action(battle.ActionType type, long user)
    {
        Dictionary<string, object> a = new Dictionary<string, object>();
        a["type"] = (int)type;
        a["user"] = user;
        return a;
    }

    static object Move(Request req)
    {
        GameMapArena2.Msg_c2s_Move body = req.Body<GameMapArena2.Msg_c2s_Move>();
        Match m;
        ServerObject unit = Turn(req, body.battler, out m);
        int[] path = body.path ?? new int[0];
        if (unit == null || m.last.ContainsKey(unit.id) || path.Length > req.server.tables.Row<config_card>("config_card", Base(m, unit)).movement)
        {
            return null;
        }
        int x = unit.Int("x"), y = unit.Int("y");
        foreach (int dir in path)
        {
            x += dir % 4 == 1 ? 1 : dir % 4 == 3 ? -1 : 0;
            y += dir % 4 == 0 ? 1 : dir % 4 == 2 ? -1 : 0;
        }
        if (x < 1 || y < 1 || x > BattleRequests.Width || y > BattleRequests.Height || m.scene.Exists(o => o.type == ClassType.GameCharactor && o != unit && o.Int("hp") > 0 && o.Int("x") == x && o.Int("y") == y))
        {
            return null;
        }
        m.last[unit.id] = new int[] { unit.Int("x"), unit.Int("y"), unit.Int("d") };
        BattleRequests.Place(unit, x, y, path.Length > 0 ? path[path.Length - 1] : unit.Int("d"));
        Dictionary<string, object> a = Action(battle.ActionType.Move, unit.id);
        a["path"] = path;
        Push(req, m, a);
        return null;
    }

    /// <summary>
    /// The card row of a unit: its card copy's baseId.
    /// </summary>
    static int Base(Match m, ServerObject unit)
    {
        return m.scene.Find(o => o.id == unit.Link("card")).Int("baseId");
    }

    static object Back(Request req)
    {
        Match m;
        ServerObject unit = Turn(req, req.Body<GameMapArena2.Msg_c2s_Back>().battler, out m);
        int[] last;
        if (unit == null || !m.last.TryGetValue(unit.id, out last))
        {
            return null;
        }
        m.last.Remove(unit.id);
        BattleRequests.Place(unit, last[0], last[1], last[2]);
        Push(req, m, Action(battle.ActionType.Back, unit.id));
        return null;
    }

    static object Wait(Request req)
    {
        Match m;
        ServerObject unit = Turn(req, req.Body<GameMapArena2.Msg_c2s_Wait>().battler, out m);
        if (unit == null)
        {
            return null;
        }
        m.acted.Add(unit.id);
        Push(req, m, Action(battle.ActionType.Wait, unit.id));
        NextTurn(req, m);
        return null;
    }

    /// <summary>
    /// The skill is one of the unit's card (its own two and its pilot's), in reach of the cell
    /// struck (config_skill distance_min..max), and an enemy stands there.
    /// </summary>
    static object Skill(Request req)
    {
        GameMapArena2.Msg_c2s_Attack body = req.Body<GameMapArena2.Msg_c2s_Attack>();
        Match m;
        ServerObject unit = Turn(req, body.battler, out m);
        if (unit == null)
        {
            return null;
        }
        ServerObject card = m.scene.Find(o => o.id == unit.Link("card"));
        ServerObject driver = m.scene.Find(o => o.id == card.Link("driver"));
        long[] own = { card.Link("skill1"), card.Link("skill2"), driver != null ? driver.Link("skill1") : 0, driver != null ? driver.Link("skill2") : 0 };
        ServerObject skill = Array.IndexOf(own, body.skillId) >= 0 ? m.scene.Find(o => o.id == body.skillId) : null;
        config_skill row = skill != null ? req.server.tables.Row<config_skill>("config_skill", skill.Int("baseId")) : null;
        ServerObject target = m.scene.Find(o => o.type == ClassType.GameCharactor && o.Int("hp") > 0 && o.Int("x") == body.targetx && o.Int("y") == body.targety);
        int distance = Math.Abs(body.targetx - unit.Int("x")) + Math.Abs(body.targety - unit.Int("y"));
        if (row == null || target == null || target.Int("group_id") == unit.Int("group_id") || distance < row.distance_min || distance > row.distance_max)
        {
            return null;
        }
        int damage = Math.Min(target.Int("hp"), Math.Max(1, (int)(unit.Int("atk") * row.atkFactor)));
        target["hp"] = target.Int("hp") - damage;
        m.acted.Add(unit.id);
        Dictionary<string, object> a = Strike(unit, target, damage);
        ((Dictionary<string, object>)a["attack"])["skillId"] = skill.Int("baseId");
        Push(req, m, a);
        for (int group = 1; group <= 2; group++)
        {
            if (!m.scene.Exists(o => o.type == ClassType.GameCharactor && o.Int("group_id") == group && o.Int("hp") > 0))
            {
                End(req, m, 2 - group);
                return null;
            }
        }
        NextTurn(req, m);
        return null;
    }

    /// <summary>
    /// When every standing unit of the side has acted, the other side's turn starts.
    /// </summary>
    static void NextTurn(Request req, Match m)
    {
        int camp = m.map.Int("PlayCamp");
        if (m.scene.Exists(o => o.type == ClassType.GameCharactor && o.Int("group_id") == camp && o.Int("hp") > 0 && !m.acted.Contains(o.id)))
        {
            return;
        }
        int next = 3 - camp;
        m.map["PlayCamp"] = next;
        m.acted.Clear();
        m.last.Clear();
        Dictionary<string, object> a = Action(battle.ActionType.AddTun, 0);
        a["next_tun_group_id"] = next;
        Push(req, m, a);
    }

    static object AutoBattle(Request req)
    {
        GameMapArena2.Msg_s2c_AutoBattleAck ack = new GameMapArena2.Msg_s2c_AutoBattleAck();
        Match m;
        ack.error = maps.TryGetValue(req.msg.ID, out m) && !m.over ? string.Empty : "error_arena_not_in_match";
        return ack;
    }

    /// <summary>
    /// The player who leaves the battle loses it.
    /// </summary>
    static object ExitMap(Request req)
    {
        Match m;
        if (maps.TryGetValue(req.msg.ID, out m) && !m.over && Array.IndexOf(m.players, req.player) >= 0)
        {
            End(req, m, m.players[0] == req.player ? 1 : 0);
        }
        return null;
    }

    /// <summary>
    /// A player whose connection closes leaves the battle as on ExitMap, or the match or the queue
    /// as on Leave.
    /// </summary>
    static void Closed(Request req)
    {
        Match m;
        if (matches.TryGetValue(req.player, out m) && m.map != null)
        {
            End(req, m, m.players[0] == req.player ? 1 : 0);
        }
        Leave(req);
    }

    /// <summary>
    /// The end, won by the side of group_id winner (0 is group 1's): a win counted, a log each.
    /// </summary>
    static void End(Request req, Match m, int winner)
    {
        m.over = true;
        Dictionary<string, object> a = Action(battle.ActionType.BattleEnd, 0);
        a["winner"] = winner;
        Push(req, m, a);
        ServerPlayer won = m.players[winner];
        Arena(won)["winCount"] = Arena(won).Int("winCount") + 1;
        foreach (ServerPlayer p in m.players)
        {
            matches.Remove(p);
            AddLog(req, p, Log(p, m.players[0], m.players[1], winner == 0, 0, string.Empty, string.Empty, false));
            if (p != req.player)
            {
                req.server.Push(p, 0, -1, null);
            }
        }
        maps.Remove(m.map.id);
        req.server.shared.Remove(m.map.id);
    }
}
