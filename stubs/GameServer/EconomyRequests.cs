// Part of the stand-in game server: the economy's answers (recruit, buying power and gold, top-up orders and the VIP reward, shops, crystals, breaking up equipment, the warehouse and the laboratory).
using System;
using System.Collections.Generic;

/// <summary>
/// Costs are taken and rewards given from the tables: world (draw counts, power and gold prices),
/// vip (daily buy limits, top-up thresholds), order (diamonds a top-up gives), shop (goods, amount
/// and price), item (use, sell price, compound recipes, crystal hole types) and equip (holes, kn).
/// What no table names is the server's own setting below. A day's counters start again on the
/// first request of a new day.
/// </summary>
public static class EconomyRequests
{
    // Draw prices the recruit screen checks before sending (one draw; ten cost nine), and the
    // free draws' waiting times in seconds.
    const int GoldDraw = 10000;
    const int DiamondDraw = 200;
    const int VipDraw = 400;
    const double GoldFreeWait = 600;
    const double DiamondFreeWait = 86400;
    // Goods a shop shows, and the parts a robot is compounded from (the laboratory's own mark).
    const int ShopGoods = 8;
    const int PartsPerCard = 20;
    // Currency of each shop (Shop0-5) and of each PopBuyPanel cost index: diamonds, medals, vb,
    // ub, diamonds (VIP shop), kn (crystal shop).
    static readonly int[] shopCurrency = { GamePlayer.ITEM_DIAMOND_ID, GamePlayer.ITEM_MEDAL_ID, GamePlayer.ITEM_VB_ID, GamePlayer.ITEM_UB_ID, GamePlayer.ITEM_DIAMOND_ID, GamePlayer.ITEM_ID_KN };
    const int CrystalType = 5;
    static readonly Random random = new Random();

    public static void Register(GameServer server)
    {
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_Chouka, Chouka);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BuyPower, BuyPower);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BuyGold, BuyGold);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_GetVipReward, GetVipReward);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_PlaceOrder, PlaceOrder);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_iosCanPlaceOrder, req =>
        {
            GameWorld.Msg_s2c_iosCanPlaceOrderAck ack = new GameWorld.Msg_s2c_iosCanPlaceOrderAck();
            ack.result = req.server.tables.Row<config_order>("config_order", req.Body<GameWorld.Msg_c2s_iosCanPlaceOrder>().order_id) != null;
            return ack;
        });
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_iosDeliverOrder, DeliverOrder);
        server.On(ClassType.GameShop, (int)GameShop.MsgType.eMT_c2s_BuyItem, BuyItem);
        server.On(ClassType.GameShop, (int)GameShop.MsgType.eMT_c2s_RefreshShop, RefreshShop);
        server.On(ClassType.GameCard, (int)GameCard.MsgType.eMT_c2s_LockDiamond, LockDiamond);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_BreakEquip, BreakEquip);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_SellItem, SellItem);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_UseItem, UseItem);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_CompoundCard, CompoundCard);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_CompoundEquip, CompoundEquip);
    }

    /// <summary>
    /// Starts the day's counters again when the day has changed since the last request.
    /// </summary>
    static ServerObject Today(Request req)
    {
        ServerObject p = req.player.Player;
        int day = (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
        if (p.Int("economy_day") != day)
        {
            p["economy_day"] = day;
            foreach (string key in new[] { "free_gold_chouka_count_today", "buy_power_count_today", "buy_gold_count_today" })
            {
                p[key] = 0;
            }
            p["getVipRewardToday"] = false;
            foreach (ServerObject shop in Shops(req.player))
            {
                shop["refreshCountToDay"] = 0;
            }
            req.player.Changed(p);
        }
        return p;
    }

    static IEnumerable<ServerObject> Shops(ServerPlayer sp)
    {
        for (int i = 0; i < 6; i++)
        {
            yield return sp.Get(sp.Player.Link("Shop" + i));
        }
    }

    /// <summary>
    /// The VIP row of the player's VIP level (its daily buy limits).
    /// </summary>
    public static config_vip Vip(Request req)
    {
        return req.server.tables.Row<config_vip>("config_vip", req.player.Player.Int("vipLevel") + 1) ?? new config_vip();
    }

    /// <summary>
    /// A new card of the player's (PlayerBuilder.Card), added to the package's cards.
    /// </summary>
    public static ServerObject AddCard(Request req, int cardId)
    {
        ServerObject card = req.server.builder.Card(req.player, cardId);
        ServerObject package = req.player.Package;
        List<long> cards = new List<long>(package.Get<long[]>("cards"));
        cards.Add(card.id);
        package["cards"] = cards.ToArray();
        req.player.Changed(package);
        return card;
    }

    /// <summary>
    /// The robots a player collects: those made of parts (the table holds the enemies too).
    /// </summary>
    public static List<config_card> Robots(List<config_card> cards)
    {
        List<config_card> pool = cards.FindAll(c => c.ssId != 0);
        return pool.Count == 0 ? cards : pool;
    }

    // ---- Recruit (J11) ----

    static object Chouka(Request req)
    {
        int type = req.Body<GamePlayer.Msg_c2s_Chouka>().type;
        ServerPlayer sp = req.player;
        ServerObject p = Today(req);
        config_world world = req.server.tables.world;
        GamePlayer.Msg_s2c_ChoukaAck ack = new GamePlayer.Msg_s2c_ChoukaAck();
        double now = (DateTime.UtcNow - DateTime.UnixEpoch).TotalSeconds;
        int draws = type == 1 || type == 3 || type == 5 ? 10 : 1;
        int price = draws == 10 ? 9 : 1;
        bool gold = type == 0 || type == 1;
        if (type == 0 && p.Int("free_gold_chouka_count_today") < world.chouka_max_gold_count && Convert.ToDouble(p["gold_chouka_free_at"] ?? 0.0) <= now)
        {
            p["free_gold_chouka_count_today"] = p.Int("free_gold_chouka_count_today") + 1;
            p["gold_chouka_free_at"] = now + GoldFreeWait;
        }
        else if (type == 2 && Convert.ToDouble(p["diamond_chouka_free_at"] ?? 0.0) <= now)
        {
            p["diamond_chouka_free_at"] = now + DiamondFreeWait;
        }
        else if (!sp.Pay(gold ? GamePlayer.ITEM_GOLD_ID : GamePlayer.ITEM_DIAMOND_ID, price * (gold ? GoldDraw : type < 4 ? DiamondDraw : VipDraw)))
        {
            ack.result = gold ? 3 : 2;
            ack.error = gold ? "error_gold_not_enough" : "error_diamond_not_enough";
            return ack;
        }
        string count = gold ? "gold_chouka_count" : type < 4 ? "diamond_chouka_count" : "vip8_chouka_count";
        List<config_card> cards = req.server.tables.Get<config_card>("config_card");
        List<config_card> pool = Robots(cards);
        ack.data = new GamePlayer.LotteryData[draws];
        for (int i = 0; i < draws; i++)
        {
            p[count] = p.Int(count) + 1;
            config_card row = pool[random.Next(pool.Count)];
            // The VIP draw's guaranteed robot comes after first_get draws, then every next_get:
            // the best of the table.
            int vip8 = p.Int("vip8_chouka_count") - world.chouka_vip8_first_get_count;
            if (type >= 4 && world.chouka_vip8_next_get_count > 0 && vip8 >= 0 && vip8 % world.chouka_vip8_next_get_count == 0)
            {
                foreach (config_card c in pool)
                {
                    if (c.quality > row.quality)
                    {
                        row = c;
                    }
                }
            }
            ServerObject card = AddCard(req, cards.IndexOf(row) + 1);
            ack.data[i] = new GamePlayer.LotteryData();
            ack.data[i].cardId = card.id;
            ack.data[i].cardStar = card.Int("star");
        }
        p["free_gold_chouka_timer"] = Math.Max(0, Convert.ToDouble(p["gold_chouka_free_at"] ?? 0.0) - now);
        p["free_diamond_chouka_timer"] = Math.Max(0, Convert.ToDouble(p["diamond_chouka_free_at"] ?? 0.0) - now);
        sp.Changed(p);
        GamePlayer.Msg_s2c_SyncChouka sync = new GamePlayer.Msg_s2c_SyncChouka();
        sync.free_gold_chouka_count_today = p.Int("free_gold_chouka_count_today");
        sync.free_gold_chouka_timer = (double)p["free_gold_chouka_timer"];
        sync.free_diamond_chouka_timer = (double)p["free_diamond_chouka_timer"];
        sync.gold_chouka_count = p.Int("gold_chouka_count");
        sync.diamond_chouka_count = p.Int("diamond_chouka_count");
        sync.vip8_chouka_count = p.Int("vip8_chouka_count");
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncChouka, sync);
        ack.result = 1;
        ack.error = string.Empty;
        return ack;
    }

    // ---- Buy power and gold (J12) ----

    static GamePlayer.Msg_s2c_SyncBuyCount BuyCount(ServerObject p)
    {
        GamePlayer.Msg_s2c_SyncBuyCount sync = new GamePlayer.Msg_s2c_SyncBuyCount();
        sync.buy_power_count_today = p.Int("buy_power_count_today");
        sync.buy_gold_count_today = p.Int("buy_gold_count_today");
        return sync;
    }

    static object BuyPower(Request req)
    {
        ServerObject p = Today(req);
        config_world world = req.server.tables.world;
        GamePlayer.Msg_s2c_BuyPowerAck ack = new GamePlayer.Msg_s2c_BuyPowerAck();
        int bought = p.Int("buy_power_count_today");
        int[] costs = world.player_buy_power_cost ?? new int[0];
        if (bought >= Vip(req).buy_power_count_everyday || costs.Length == 0)
        {
            ack.error = "error_buy_count_max";
            return ack;
        }
        if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, costs[Math.Min(bought, costs.Length - 1)]))
        {
            ack.error = "error_diamond_not_enough";
            return ack;
        }
        req.player.AddItem(GamePlayer.ITEM_PWOER_ID, world.player_buy_power_number);
        p["buy_power_count_today"] = bought + 1;
        req.player.Changed(p);
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncBuyCount, BuyCount(p));
        ack.error = string.Empty;
        return ack;
    }

    static object BuyGold(Request req)
    {
        ServerObject p = Today(req);
        config_world world = req.server.tables.world;
        GamePlayer.Msg_s2c_BuyGoldAck ack = new GamePlayer.Msg_s2c_BuyGoldAck();
        int bought = p.Int("buy_gold_count_today");
        if (bought >= Vip(req).buy_gold_count_everyday)
        {
            ack.error = "error_buy_count_max";
            return ack;
        }
        if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, world.player_buy_gold_cost))
        {
            ack.error = "error_diamond_not_enough";
            return ack;
        }
        req.player.AddItem(GamePlayer.ITEM_GOLD_ID, world.player_buy_gold_number);
        p["buy_gold_count_today"] = bought + 1;
        req.player.Changed(p);
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncBuyCount, BuyCount(p));
        ack.error = string.Empty;
        ack.goldnum = new[] { world.player_buy_gold_number };
        ack.boom = new[] { 1 };
        ack.dia_cost = world.player_buy_gold_cost;
        return ack;
    }

    // ---- Top-up and VIP (J13) ----

    /// <summary>
    /// Credits a paid order: its diamonds, VIP exp and level by the vip table's thresholds, and
    /// the order's pay count.
    /// </summary>
    static string Deliver(Request req, int orderId)
    {
        config_order order = req.server.tables.Row<config_order>("config_order", orderId);
        if (order == null)
        {
            return "error_order";
        }
        ServerPlayer sp = req.player;
        ServerObject p = sp.Player;
        sp.AddItem(GamePlayer.ITEM_DIAMOND_ID, order.itemNum);
        p["vipExp"] = p.Int("vipExp") + order.itemNum;
        List<config_vip> vip = req.server.tables.Get<config_vip>("config_vip");
        while (p.Int("vipLevel") < vip.Count - 1 && p.Int("vipExp") >= vip[p.Int("vipLevel")].diamond)
        {
            p["vipLevel"] = p.Int("vipLevel") + 1;
        }
        p.Get<int[]>("pay_item_count")[orderId - 1]++;
        sp.Changed(p);
        GamePlayer.Msg_s2c_SyncVip sync = new GamePlayer.Msg_s2c_SyncVip();
        sync.vipLevel = p.Int("vipLevel");
        sync.vipExp = p.Int("vipExp");
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncVip, sync);
        GamePlayer.Msg_s2c_SyncPayItemCount count = new GamePlayer.Msg_s2c_SyncPayItemCount();
        count.count = p.Get<int[]>("pay_item_count");
        req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncPayItemCount, count);
        return string.Empty;
    }

    static object PlaceOrder(Request req)
    {
        GameWorld.Msg_s2c_PlaceOrderAck ack = new GameWorld.Msg_s2c_PlaceOrderAck();
        ack.error = Deliver(req, req.Body<GameWorld.Msg_c2s_PlaceOrder>().order_id);
        ack.balance = req.player.Item(GamePlayer.ITEM_DIAMOND_ID);
        return ack;
    }

    /// <summary>
    /// An iOS receipt would be verified with the App Store; the stand-in has none to ask, so no
    /// receipt is taken and nothing is delivered.
    /// </summary>
    static object DeliverOrder(Request req)
    {
        GameWorld.Msg_s2c_iosDeliverOrderAck ack = new GameWorld.Msg_s2c_iosDeliverOrderAck();
        ack.error = "error_receipt";
        ack.status = "fail";
        return ack;
    }

    /// <summary>
    /// Once a day from VIP 1: the gold of one gold purchase for each VIP level.
    /// </summary>
    static object GetVipReward(Request req)
    {
        ServerObject p = Today(req);
        GamePlayer.Msg_s2c_GetVipRewardAck ack = new GamePlayer.Msg_s2c_GetVipRewardAck();
        if (p.Int("vipLevel") == 0 || (bool)(p["getVipRewardToday"] ?? false))
        {
            ack.error = "error_vip_reward";
            return ack;
        }
        req.player.AddItem(GamePlayer.ITEM_GOLD_ID, req.server.tables.world.player_buy_gold_number * p.Int("vipLevel"));
        p["getVipRewardToday"] = true;
        req.player.Changed(p);
        ack.error = string.Empty;
        return ack;
    }

    // ---- Shops (J14, J16) ----

    /// <summary>
    /// A random choice of the shop table's rows: crystals in the crystal shop (Shop5), the other
    /// goods in the others; none sold yet.
    /// </summary>
    public static void FillShop(Tables tables, ServerObject shop)
    {
        List<config_shop> rows = tables.Get<config_shop>("config_shop");
        List<int> pool = new List<int>();
        for (int i = 0; i < rows.Count; i++)
        {
            config_item item = tables.Row<config_item>("config_item", rows[i].itemId);
            if ((item != null && item.type == CrystalType) == (shop.Int("type") == 5))
            {
                pool.Add(i + 1);
            }
        }
        List<int> goods = new List<int>();
        while (goods.Count < ShopGoods && pool.Count > 0)
        {
            int k = random.Next(pool.Count);
            goods.Add(pool[k]);
            pool.RemoveAt(k);
        }
        shop["goods"] = goods.ToArray();
        shop["sold"] = new bool[goods.Count];
    }

    static object BuyItem(Request req)
    {
        ServerObject shop = req.player.Get(req.msg.ID);
        int index = req.Body<GameShop.Msg_c2s_BuyItem>().index;
        GameShop.Msg_c2s_BuyItemAck ack = new GameShop.Msg_c2s_BuyItemAck();
        ack.index = index;
        int[] goods = shop.Get<int[]>("goods");
        bool[] sold = shop.Get<bool[]>("sold");
        if (index < 0 || index >= goods.Length || sold[index])
        {
            ack.error = "error_sold_out";
            return ack;
        }
        config_shop row = req.server.tables.Row<config_shop>("config_shop", goods[index]);
        int currency = shopCurrency[shop.Int("type")];
        if (!req.player.Pay(currency, row.diamond))
        {
            ack.error = currency == GamePlayer.ITEM_ID_KN ? "ui_kn_less" : "error_money_not_enough";
            return ack;
        }
        req.player.AddItem(row.itemId, row.number);
        sold[index] = true;
        req.player.Changed(shop);
        ack.result = 1;
        ack.error = string.Empty;
        return ack;
    }

    static object RefreshShop(Request req)
    {
        ServerObject shop = req.player.Get(req.msg.ID);
        Today(req);
        GameShop.Msg_c2s_RefreshShopAck ack = new GameShop.Msg_c2s_RefreshShopAck();
        int[] money = { 50, 50, 100, 100 };
        int count = shop.Int("refreshCountToDay");
        if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, count < money.Length ? money[count] : 200))
        {
            ack.error = "error_diamond_not_enough";
            return ack;
        }
        FillShop(req.server.tables, shop);
        shop["refreshCountToDay"] = count + 1;
        req.player.Changed(shop);
        ack.result = 1;
        ack.error = string.Empty;
        return ack;
    }

    // ---- Crystals and breaking up (J15, J17) ----

    static object LockDiamond(Request req)
    {
        ServerObject card = req.player.Get(req.msg.ID);
        GameCard.Msg_c2s_LockDiamond body = req.Body<GameCard.Msg_c2s_LockDiamond>();
        GameCard.Msg_s2c_LockDiamondAck ack = new GameCard.Msg_s2c_LockDiamondAck();
        Tables tables = req.server.tables;
        int[] equips = card.Get<int[]>("equips");
        config_item equip = body.equip_slot >= 0 && body.equip_slot < equips.Length ? tables.Row<config_item>("config_item", equips[body.equip_slot]) : null;
        config_equip holes = equip != null ? tables.Row<config_equip>("config_equip", equip.arg1) : null;
        int[] types = holes != null ? new[] { holes.slot1, holes.slot2, holes.slot3, holes.slot4, holes.slot5 } : new int[0];
        if (body.diamond_slot < 0 || body.diamond_slot >= types.Length || types[body.diamond_slot] == 0)
        {
            ack.error = "error_no_hole";
            return ack;
        }
        config_item gem = tables.Row<config_item>("config_item", body.diamond_id);
        if (body.diamond_id != 0)
        {
            if (gem == null || gem.type != CrystalType || gem.arg2 != types[body.diamond_slot])
            {
                ack.error = "error_hole_type";
                return ack;
            }
            if (req.player.Item(body.diamond_id) < 1)
            {
                ack.error = "error_no_item";
                return ack;
            }
        }
        List<object> slots = card.Get<List<object>>("slots");
        while (slots.Count < equips.Length)
        {
            Dictionary<string, object> slot = new Dictionary<string, object>();
            slot["diamonds"] = new int[types.Length];
            slots.Add(slot);
        }
        int[] diamonds = (int[])((Dictionary<string, object>)slots[body.equip_slot])["diamonds"];
        if (diamonds[body.diamond_slot] != 0)
        {
            req.player.AddItem(diamonds[body.diamond_slot], 1);
        }
        else if (body.diamond_id == 0)
        {
            ack.error = "error_no_item";
            return ack;
        }
        if (body.diamond_id != 0)
        {
            req.player.AddItem(body.diamond_id, -1);
        }
        diamonds[body.diamond_slot] = body.diamond_id;
        req.player.Changed(card);
        ack.error = string.Empty;
        return ack;
    }

    static object BreakEquip(Request req)
    {
        GamePlayer.Msg_c2s_BreakEquip body = req.Body<GamePlayer.Msg_c2s_BreakEquip>();
        GamePlayer.Msg_s2c_BreakEquipAck ack = new GamePlayer.Msg_s2c_BreakEquipAck();
        Tables tables = req.server.tables;
        int kn = 0;
        for (int i = 0; i < body.equips.Length; i++)
        {
            config_item item = tables.Row<config_item>("config_item", body.equips[i]);
            config_equip equip = item != null && (item.type == 1 || item.type == CrystalType) ? tables.Row<config_equip>("config_equip", item.arg1) : null;
            if (equip == null || body.numbers[i] < 1 || req.player.Item(body.equips[i]) < body.numbers[i])
            {
                ack.error = "error_no_item";
                return ack;
            }
            kn += equip.kn * body.numbers[i];
        }
        for (int i = 0; i < body.equips.Length; i++)
        {
            req.player.AddItem(body.equips[i], -body.numbers[i]);
        }
        req.player.AddItem(GamePlayer.ITEM_ID_KN, kn);
        ack.error = string.Empty;
        return ack;
    }

    // ---- Warehouse and laboratory (J39) ----

    /// <summary>
    /// 1 sold for price x count in gold; -1 not held, -2 not for sale, 0 no such item.
    /// </summary>
    static object SellItem(Request req)
    {
        GamePlayer.Msg_c2s_SellItem body = req.Body<GamePlayer.Msg_c2s_SellItem>();
        GamePlayer.Msg_s2c_SellItemAck ack = new GamePlayer.Msg_s2c_SellItemAck();
        config_item item = req.server.tables.Row<config_item>("config_item", body.itemId);
        ack.result = item == null ? 0 : body.count < 1 || req.player.Item(body.itemId) < body.count ? -1 : item.canSell == 0 ? -2 : 1;
        if (ack.result == 1)
        {
            req.player.AddItem(body.itemId, -body.count);
            req.player.AddItem(GamePlayer.ITEM_GOLD_ID, item.price * body.count);
        }
        return ack;
    }

    /// <summary>
    /// Using an item gives arg2 of item arg1 for each one used: 1 done; -1 not held, -2 not usable,
    /// 0 no such item.
    /// </summary>
    static object UseItem(Request req)
    {
        GamePlayer.Msg_c2s_UseItem body = req.Body<GamePlayer.Msg_c2s_UseItem>();
        GamePlayer.Msg_s2c_UseItemAck ack = new GamePlayer.Msg_s2c_UseItemAck();
        config_item item = req.server.tables.Row<config_item>("config_item", body.itemId);
        int count = Math.Max(1, body.count);
        ack.result = item == null ? 0 : req.player.Item(body.itemId) < count ? -1 : item.canUse == 0 || item.arg1 == 0 ? -2 : 1;
        if (ack.result == 1)
        {
            req.player.AddItem(body.itemId, -count);
            req.player.AddItem(item.arg1, item.arg2 * count);
        }
        return ack;
    }

    /// <summary>
    /// Parts of a robot (the card's ssId) make one more of that robot.
    /// </summary>
    static object CompoundCard(Request req)
    {
        int part = req.Body<GamePlayer.Msg_c2s_CompoundCard>().id;
        GamePlayer.Msg_s2c_CompoundCardAck ack = new GamePlayer.Msg_s2c_CompoundCardAck();
        List<config_card> cards = req.server.tables.Get<config_card>("config_card");
        int baseId = cards.FindIndex(c => c.ssId == part) + 1;
        if (baseId == 0 || !req.player.Pay(part, PartsPerCard))
        {
            ack.result = 0;
            return ack;
        }
        ServerObject card = AddCard(req, baseId);
        ack.result = 1;
        ack.cardId = baseId;
        ack.star = card.Int("star");
        return ack;
    }

    /// <summary>
    /// num of an item from its recipe (item1-3 x num1-3 each).
    /// </summary>
    static object CompoundEquip(Request req)
    {
        GamePlayer.Msg_c2s_CompoundEquip body = req.Body<GamePlayer.Msg_c2s_CompoundEquip>();
        GamePlayer.Msg_s2c_CompoundEquipAck ack = new GamePlayer.Msg_s2c_CompoundEquipAck();
        config_item item = req.server.tables.Row<config_item>("config_item", body.id);
        int[,] recipe = item != null ? new[,] { { item.item1, item.num1 }, { item.item2, item.num2 }, { item.item3, item.num3 } } : null;
        bool enough = item != null && item.canCompound == 1 && body.num > 0;
        for (int i = 0; enough && i < 3; i++)
        {
            enough = recipe[i, 0] == 0 || req.player.Item(recipe[i, 0]) >= recipe[i, 1] * body.num;
        }
        if (!enough)
        {
            ack.error = "error_compound";
            return ack;
        }
        for (int i = 0; i < 3; i++)
        {
            if (recipe[i, 0] != 0)
            {
                req.player.AddItem(recipe[i, 0], -recipe[i, 1] * body.num);
            }
        }
        req.player.AddItem(body.id, body.num);
        ack.result = 1;
        ack.error = string.Empty;
        return ack;
    }
}
