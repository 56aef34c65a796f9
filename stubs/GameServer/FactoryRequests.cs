// Part of the stand-in game server: the robot factory's requests (level up, equip, star, advance, skills, super evolution) and the pilots'.
using System;
using System.Collections.Generic;

/// <summary>
/// Each request checks what the client's own rules check (GameCard.AddExp, CanEquip, the star and
/// advance costs, UIDiverBreakThroughPanel's conditions), takes the costs from the tables, changes
/// the card, its skills, its pilot and the package, and answers with the result key ("" when done).
/// </summary>
public static class FactoryRequests
{
    static readonly Random random = new Random();

    public static void Register(GameServer server)
    {
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_UpgradeCard, UpgradeCard);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_EquipCard, Equip);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_AddStar, AddStar);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_AdvanceCard, Advance);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_AddSkillLevel, AddSkillLevel);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_ResetSkillPoint, ResetSkillPoint);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_SuperEvolution, SuperEvolution);
        server.On(ClassType.GameDriver, (int)GameDriver.MsgType.eMT_c2s_SkillLevelUp, DriverSkillUp);
        server.On(ClassType.GameDriver, (int)GameDriver.MsgType.eMT_c2s_Training, Training);
        server.On(ClassType.GameDriver, (int)GameDriver.MsgType.eMT_c2s_Save, SaveTraining);
        server.On(ClassType.GameDriver, (int)GameDriver.MsgType.eMT_c2s_JinSheng, JinSheng);
        server.On(ClassType.GameDriver, (int)GameDriver.MsgType.Msg_c2s_TuPo, TuPo);
    }

    /// <summary>
    /// The player's card of that id, or null.
    /// </summary>
    static ServerObject Card(Request req, long id)
    {
        ServerObject c = req.player.Get(id);
        return c != null && c.type == ClassType.GameCard ? c : null;
    }

    static config_card Base(Request req, ServerObject card)
    {
        return req.server.tables.Row<config_card>("config_card", card.Int("baseId"));
    }

    static List<config_cardexp> CardExp(Request req)
    {
        return req.server.tables.Get<config_cardexp>("config_cardexp");
    }

    /// <summary>
    /// GameCard.maxLevel: the commander row of the player's level.
    /// </summary>
    static int MaxLevel(Request req)
    {
        return req.server.tables.Row<config_commander>("config_commander", req.player.Player.Int("level")).maxCard;
    }

    static object UpgradeCard(Request req)
    {
        GamePlayer.Msg_c2s_UpgradeCard body = req.Body<GamePlayer.Msg_c2s_UpgradeCard>();
        GamePlayer.Msg_s2c_UpgradeCardAck ack = new GamePlayer.Msg_s2c_UpgradeCardAck();
        ServerObject card = Card(req, body.card);
        config_item item = req.server.tables.Row<config_item>("config_item", body.item);
        List<config_cardexp> exps = CardExp(req);
        int max = MaxLevel(req);
        if (card == null || body.number <= 0)
        {
            ack.result = "error_no_card";
        }
        else if (item == null || item.type == (int)ItemType.eIT_Equip || item.arg1 <= 0)
        {
            ack.result = "error_item_not_exp";
        }
        else if (card.Int("level") >= max && card.Int("exp") >= exps[card.Int("level") - 1].type1)
        {
            ack.result = "ui_max_lv";
        }
        else if (!req.player.Pay(body.item, body.number))
        {
            ack.result = "error_item_not_enough";
        }
        else
        {
            // GameCard.AddExp, once an item as the client fed them.
            int level = card.Int("level");
            int exp = card.Int("exp");
            for (int i = 0; i < body.number; i++)
            {
                exp += item.arg1;
                while (exp >= exps[level - 1].type1 && level < max)
                {
                    exp -= exps[level - 1].type1;
                    level++;
                }
                exp = Math.Min(exp, exps[level - 1].type1);
            }
            card["level"] = level;
            card["exp"] = exp;
            req.player.Changed(card);
            ack.result = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// Item 0 takes off what the slot holds; else the item must be equipment of that slot that the
    /// card may wear (GameCard.CanEquip, and config_card.equipList when it names any), and the
    /// slot's former item goes back to the package.
    /// </summary>
    static object Equip(Request req)
    {
        GamePlayer.Msg_c2s_Equip body = req.Body<GamePlayer.Msg_c2s_Equip>();
        GamePlayer.Msg_s2c_EquipAck ack = new GamePlayer.Msg_s2c_EquipAck();
        ServerObject card = Card(req, body.card);
        if (card == null || body.slot < 0 || body.slot >= GameCard.MAX_EQUIP)
        {
            ack.result = "error_no_card";
            return ack;
        }
        config_card data = Base(req, card);
        int[] equips = card.Get<int[]>("equips");
        if (body.item != 0)
        {
            config_item item = req.server.tables.Row<config_item>("config_item", body.item);
            config_equip equip = item != null && item.type == (int)ItemType.eIT_Equip ? req.server.tables.Row<config_equip>("config_equip", item.arg1) : null;
            string list = "|" + data.equipList + "|";
            if (req.player.Item(body.item) <= 0)
            {
                ack.result = "error_item_not_enough";
            }
            else if (equip == null || equip.slot != body.slot || (!string.IsNullOrEmpty(data.equipList) && !list.Contains("|" + body.item + "|")))
            {
                ack.result = "error_equip_slot";
            }
            else if (equip.level > card.Int("level"))
            {
                ack.result = "error_equip_level";
            }
            else if (item.quality > data.quality)
            {
                ack.result = "error_equip_quality";
            }
            if (ack.result != null)
            {
                return ack;
            }
            req.player.AddItem(body.item, -1);
        }
        if (equips[body.slot] != 0)
        {
            req.player.AddItem(equips[body.slot], 1);
        }
        equips[body.slot] = body.item;
        req.player.Changed(card);
        req.player.Changed(req.player.Package);
        ack.result = string.Empty;
        return ack;
    }

    /// <summary>
    /// The world's star rules by card type (GameCard.GetCardMaxStar, GetAddStarItemCount).
    /// </summary>
    static int MaxStar(config_world w, int type)
    {
        return type == 0 ? w.Normal_card_max_star : type == 1 ? w.Super_card_max_star : type == 2 ? w.Juexing_card_max_star : type == 3 ? w.Shen_card_max_star : 0;
    }

    static int StarItemCount(config_world w, int type, int star)
    {
        int[] counts = type == 0 ? w.Normal_card_add_star_count : type == 1 ? w.Super_card_add_star_count : type == 2 ? w.Juexing_card_add_star_count : w.Shen_card_add_star_count;
        return counts[Math.Min(star, counts.Length) - 1];
    }

    /// <summary>
    /// A value of the table at index i, the last one past its end (GameCard.add_star_gold).
    /// </summary>
    static int At(int[] table, int i)
    {
        return table[Math.Min(i, table.Length - 1)];
    }

    static object AddStar(Request req)
    {
        GamePlayer.Msg_c2s_AddStar body = req.Body<GamePlayer.Msg_c2s_AddStar>();
        GamePlayer.Msg_s2c_AddStarAck ack = new GamePlayer.Msg_s2c_AddStarAck();
        ServerObject card = Card(req, body.card);
        if (card == null)
        {
            ack.result = "error_no_card";
            return ack;
        }
        config_world w = req.server.tables.world;
        config_card data = Base(req, card);
        int star = card.Int("star");
        int gold = At(w.card_add_star_gold, star - 1);
        if (star >= MaxStar(w, data.type))
        {
            ack.result = "error_max_star";
        }
        else if (req.player.Item(data.ssId) < StarItemCount(w, data.type, star))
        {
            ack.result = "error_item_not_enough";
        }
        else if (req.player.Item(GamePlayer.ITEM_GOLD_ID) < gold)
        {
            ack.result = "error_gold_not_enough";
        }
        else
        {
            req.player.Pay(data.ssId, StarItemCount(w, data.type, star));
            req.player.Pay(GamePlayer.ITEM_GOLD_ID, gold);
            card["star"] = star + 1;
            req.player.Changed(card);
            ack.result = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// The card's suit (config_suit of type 0) takes one of each part and GameCard.advance_gold;
    /// what advancing gives is not in the tables: the parts make the card's soul stones, as many as
    /// its next star needs.
    /// </summary>
    static object Advance(Request req)
    {
        GamePlayer.Msg_c2s_AdvanceCard body = req.Body<GamePlayer.Msg_c2s_AdvanceCard>();
        GamePlayer.Msg_s2c_AdvanceCardAck ack = new GamePlayer.Msg_s2c_AdvanceCardAck();
        ServerObject card = Card(req, body.card);
        config_card data = card != null ? Base(req, card) : null;
        config_suit suit = data != null ? req.server.tables.Row<config_suit>("config_suit", data.suitId) : null;
        if (suit == null || suit.type != 0)
        {
            ack.result = "error_no_card";
            return ack;
        }
        config_world w = req.server.tables.world;
        int gold = At(w.card_add_star_gold, data.quality);
        int[] parts = { suit.part1, suit.part2, suit.part3, suit.part4 };
        foreach (int part in parts)
        {
            if (part != 0 && req.player.Item(part) == 0)
            {
                ack.result = "error_item_not_enough";
                return ack;
            }
        }
        if (!req.player.Pay(GamePlayer.ITEM_GOLD_ID, gold))
        {
            ack.result = "error_gold_not_enough";
            return ack;
        }
        foreach (int part in parts)
        {
            if (part != 0)
            {
                req.player.Pay(part, 1);
            }
        }
        ack.item_id = data.ssId;
        ack.count = StarItemCount(w, data.type, card.Int("star"));
        req.player.AddItem(ack.item_id, ack.count);
        ack.result = string.Empty;
        return ack;
    }

    /// <summary>
    /// skillIndex 0-3 is the card's two skills, then its pilot's two (GameCard.skill1..skill4); a
    /// level costs a skill point and Skill.gold(), up to the card's level (Skill.maxLevel).
    /// </summary>
    static object AddSkillLevel(Request req)
    {
        GamePlayer.Msg_c2s_AddSkillLevel body = req.Body<GamePlayer.Msg_c2s_AddSkillLevel>();
        GamePlayer.Msg_s2c_AddSkillLevelAck ack = new GamePlayer.Msg_s2c_AddSkillLevelAck();
        ServerObject card = Card(req, body.card);
        ServerObject skill = null;
        if (card != null && body.skillIndex >= 0 && body.skillIndex < 4)
        {
            ServerObject owner = body.skillIndex < 2 ? card : req.player.Get(card.Link("driver"));
            skill = req.player.Get(owner.Link("skill" + (body.skillIndex % 2 + 1)));
        }
        ack.time_left = Convert.ToDouble(req.player.Player["free_skill_point_timer"] ?? 0.0);
        if (skill == null || !(bool)skill["learn"])
        {
            ack.result = "error_no_skill";
            return ack;
        }
        config_skill data = req.server.tables.Row<config_skill>("config_skill", skill.Int("baseId"));
        int level = skill.Int("level");
        int gold = data.gold1 + (level - 1) * data.gold2;
        if (level >= card.Int("level"))
        {
            ack.result = "error_skill_max_level";
        }
        else if (req.player.Item(GamePlayer.ITEM_ID_SKILL_POINT) < 1)
        {
            ack.result = "error_skill_point_not_enough";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_GOLD_ID, gold))
        {
            ack.result = "error_gold_not_enough";
        }
        else
        {
            req.player.Pay(GamePlayer.ITEM_ID_SKILL_POINT, 1);
            skill["level"] = level + 1;
            req.player.Changed(skill);
            ack.result = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// Fills the skill points up to the skill point item's arg1 for its price in diamonds.
    /// </summary>
    static object ResetSkillPoint(Request req)
    {
        GamePlayer.Msg_s2c_ResetSkillPointAck ack = new GamePlayer.Msg_s2c_ResetSkillPointAck();
        config_item point = req.server.tables.Row<config_item>("config_item", GamePlayer.ITEM_ID_SKILL_POINT);
        int missing = point.arg1 - req.player.Item(GamePlayer.ITEM_ID_SKILL_POINT);
        ack.time_left = Convert.ToDouble(req.player.Player["free_skill_point_timer"] ?? 0.0);
        if (missing <= 0)
        {
            ack.error = "error_skill_point_full";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, point.price))
        {
            ack.error = "error_diamond_not_enough";
        }
        else
        {
            req.player.AddItem(GamePlayer.ITEM_ID_SKILL_POINT, missing);
            ack.error = string.Empty;
        }
        return ack;
    }

    /// <summary>
    /// The recipe's material cards (baseId with at least the star, each card once) and its gold
    /// are taken; the target card is made, or, when the player owns one already, it comes as soul
    /// stones, as many as its target star needs.
    /// </summary>
    static object SuperEvolution(Request req)
    {
        GamePlayer.Msg_c2s_SuperEvolution body = req.Body<GamePlayer.Msg_c2s_SuperEvolution>();
        GamePlayer.Msg_s2c_SuperEvolutionAck ack = new GamePlayer.Msg_s2c_SuperEvolutionAck();
        config_super_evolution se = req.server.tables.Row<config_super_evolution>("config_super_evolution", body.se_id);
        if (se == null)
        {
            ack.error = "error_no_card";
            return ack;
        }
        List<ServerObject> cards = new List<ServerObject>();
        foreach (long id in req.player.Package.Get<long[]>("cards"))
        {
            cards.Add(req.player.Get(id));
        }
        List<ServerObject> materials = new List<ServerObject>();
        int[,] need = { { se.card1, se.star1 }, { se.card2, se.star2 }, { se.card3, se.star3 } };
        for (int i = 0; i < 3; i++)
        {
            if (need[i, 0] == 0)
            {
                continue;
            }
            ServerObject m = cards.Find(c => c.Int("baseId") == need[i, 0] && c.Int("star") >= need[i, 1] && !materials.Contains(c));
            if (m == null)
            {
                ack.error = "error_card_material";
                return ack;
            }
            materials.Add(m);
        }
        if (!req.player.Pay(GamePlayer.ITEM_GOLD_ID, se.gold))
        {
            ack.error = "error_gold_not_enough";
            return ack;
        }
        foreach (ServerObject m in materials)
        {
            DestroyCard(req, m);
            cards.Remove(m);
        }
        ack.error = string.Empty;
        ack.card_id = se.card_target;
        ack.card_star = se.star_target;
        config_card target = req.server.tables.Row<config_card>("config_card", se.card_target);
        if (cards.Exists(c => c.Int("baseId") == se.card_target))
        {
            ack.item_id = target.ssId;
            ack.item_num = StarItemCount(req.server.tables.world, target.type, se.star_target);
            req.player.AddItem(ack.item_id, ack.item_num);
        }
        else
        {
            ServerObject card = req.server.builder.Card(req.player, se.card_target);
            card["star"] = se.star_target;
            cards.Add(card);
        }
        req.player.Package["cards"] = cards.ConvertAll(c => c.id).ToArray();
        req.player.Changed(req.player.Package);
        return ack;
    }

    /// <summary>
    /// Takes a card out of the player's teams and destroys it with its skills and pilot (P 2; the
    /// client's GameCard destroys what it owns).
    /// </summary>
    static void DestroyCard(Request req, ServerObject card)
    {
        ServerObject p = req.player.Player;
        ServerObject arena = req.player.Get(p.Link("ArenaMember"));
        foreach (long[] team in new[] { p.Get<long[]>("groups"), arena != null ? arena.Get<long[]>("cards") : new long[0] })
        {
            int i = Array.IndexOf(team, card.id);
            if (i >= 0)
            {
                team[i] = 0;
                req.player.Changed(p);
                if (arena != null)
                {
                    req.player.Changed(arena);
                }
            }
        }
        GamePlayer.Msg_s2c_DestroyObject destroy = new GamePlayer.Msg_s2c_DestroyObject();
        destroy.id = card.id;
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_DestroyObject, destroy);
        ServerObject driver = req.player.Get(card.Link("driver"));
        foreach (ServerObject o in new[] { req.player.Get(card.Link("skill1")), req.player.Get(card.Link("skill2")), req.player.Get(driver.Link("skill1")), req.player.Get(driver.Link("skill2")), driver, card })
        {
            req.player.Destroy(o);
        }
    }

    static ServerObject Driver(Request req)
    {
        return req.player.Get(req.msg.ID);
    }

    /// <summary>
    /// A pilot skill not yet learnt is learnt, a learnt one becomes its next skill (config_skill.to);
    /// either takes the skill's kills of the pilot's and its gold (Skill.gold()).
    /// </summary>
    static object DriverSkillUp(Request req)
    {
        GameDriver.Msg_c2s_SkillLevelUp body = req.Body<GameDriver.Msg_c2s_SkillLevelUp>();
        GameDriver.Msg_s2c_SkillLevelUpAck ack = new GameDriver.Msg_s2c_SkillLevelUpAck();
        ServerObject driver = Driver(req);
        ServerObject skill = driver.Link("skill1") == body.skill_id || driver.Link("skill2") == body.skill_id ? req.player.Get(body.skill_id) : null;
        config_skill data = skill != null ? req.server.tables.Row<config_skill>("config_skill", skill.Int("baseId")) : null;
        if (data == null)
        {
            ack.error = "error_no_skill";
        }
        else if ((bool)skill["learn"] && data.to == 0)
        {
            ack.error = "error_skill_max_level";
        }
        else if (driver.Int("kills") < data.kills)
        {
            ack.error = "error_kills_not_enough";
        }
        else if (!req.player.Pay(GamePlayer.ITEM_GOLD_ID, data.gold1 + (skill.Int("level") - 1) * data.gold2))
        {
            ack.error = "error_gold_not_enough";
        }
        else
        {
            if ((bool)skill["learn"])
            {
                skill["baseId"] = data.to;
            }
            skill["learn"] = true;
            req.player.Changed(skill);
            ack.error = string.Empty;
        }
        return ack;
    }

    static readonly string[] trained = { "skill_plus", "defense_plus", "hit_plus", "eva_plus" };

    /// <summary>
    /// A training proposes new points for the four stats (tp_*), kept only by a save: type 0 costs
    /// gold and may lose points, type 1 costs diamonds and never does. The tables name no training
    /// cost: it is a plain rule on the pilot's rank.
    /// </summary>
    static object Training(Request req)
    {
        GameDriver.Msg_c2s_Training body = req.Body<GameDriver.Msg_c2s_Training>();
        GameDriver.Msg_s2c_TrainingAck ack = new GameDriver.Msg_s2c_TrainingAck();
        ServerObject driver = Driver(req);
        bool diamonds = body.type == 1;
        int cost = diamonds ? 10 * driver.Int("level") : 1000 * driver.Int("level");
        if (!req.player.Pay(diamonds ? GamePlayer.ITEM_DIAMOND_ID : GamePlayer.ITEM_GOLD_ID, cost))
        {
            ack.error = diamonds ? "error_diamond_not_enough" : "error_gold_not_enough";
            return ack;
        }
        foreach (string key in trained)
        {
            driver["tp_" + key] = random.Next(diamonds ? 0 : -3, 6);
        }
        req.player.Changed(driver);
        ack.error = string.Empty;
        return ack;
    }

    static object SaveTraining(Request req)
    {
        ServerObject driver = Driver(req);
        foreach (string key in trained)
        {
            driver[key] = Math.Max(0, driver.Int(key) + driver.Int("tp_" + key));
            driver["tp_" + key] = 0;
        }
        req.player.Changed(driver);
        return new object();
    }

    /// <summary>
    /// A promotion takes the items of the rank's jinsheng_item ("id:count,..."), up to the
    /// pilot's maxJinShenglv.
    /// </summary>
    static object JinSheng(Request req)
    {
        GameDriver.Msg_s2c_JinShengAck ack = new GameDriver.Msg_s2c_JinShengAck();
        ServerObject driver = Driver(req);
        config_driver data = req.server.tables.Get<config_driver>("config_driver").Find(d => d.id == driver.Int("id"));
        int level = driver.Int("level");
        if (level >= data.maxJinShenglv)
        {
            ack.error = "error_max_level";
            return ack;
        }
        string cost = req.server.tables.Row<config_military_rank>("config_military_rank", level).jinsheng_item ?? string.Empty;
        List<int[]> items = new List<int[]>();
        foreach (string pair in cost.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split(':');
            items.Add(new[] { int.Parse(kv[0]), int.Parse(kv[1]) });
        }
        if (items.Exists(i => req.player.Item(i[0]) < i[1]))
        {
            ack.error = "error_item_not_enough";
            return ack;
        }
        items.ForEach(i => req.player.Pay(i[0], i[1]));
        driver["level"] = level + 1;
        req.player.Changed(driver);
        ack.error = string.Empty;
        return ack;
    }

    /// <summary>
    /// The break-through conditions of UIDiverBreakThroughPanel, once a pilot (tupo marks it); the
    /// pilot's skills become those of its tupoId. The pilot keeps its id: OnTuPAck reads its tupoId
    /// after the syncs.
    /// </summary>
    static object TuPo(Request req)
    {
        GameDriver.Msg_c2s_TuPoAck ack = new GameDriver.Msg_c2s_TuPoAck();
        ServerObject driver = Driver(req);
        ServerObject card = req.player.Get(driver.Link("card"));
        List<config_driver> drivers = req.server.tables.Get<config_driver>("config_driver");
        config_driver data = drivers.Find(d => d.id == driver.Int("id"));
        config_driver next = drivers.Find(d => d.id == data.tupoId);
        ServerObject[] skills = { req.player.Get(driver.Link("skill1")), req.player.Get(driver.Link("skill2")) };
        bool skillsDone = Array.TrueForAll(skills, s => (bool)s["learn"] && req.server.tables.Row<config_skill>("config_skill", s.Int("baseId")).to == 0);
        if (next == null || driver.Int("tupo") != 0 || card.Int("star") < 6 || driver.Int("level") != data.maxJinShenglv || !skillsDone)
        {
            ack.error = "error_tupo_condition";
        }
        else if (!req.player.Pay(data.tupoItem, data.tupoItemNum))
        {
            ack.error = "error_item_not_enough";
        }
        else
        {
            skills[0]["baseId"] = next.skill1;
            skills[1]["baseId"] = next.skill2;
            driver["tupo"] = 1;
            req.player.Changed(skills[0]);
            req.player.Changed(skills[1]);
            req.player.Changed(driver);
            ack.error = string.Empty;
        }
        return ack;
    }
}
