// Part of the stand-in game server: builds a new role's player, and the cards it is given later.
using System;
using System.Collections.Generic;

/// <summary>
/// A new player as the client decodes it (classTypes with __id/__type, then one node an object,
/// links by id): the player, its package, six shops, mailbox, arena member, mirror system,
/// anti-addiction and friend manager, its caravans, and the starter card of the chosen robot with its two skills
/// and its pilot with two skills. Arrays are sized to the tables of the data folder.
/// </summary>
public class PlayerBuilder
{
    readonly Tables tables;
    /// <summary>
    /// What a new role starts with, item id to count (the server's "stock" setting).
    /// </summary>
    public Dictionary<int, int> Stock = ParseStock("1:100000,2:10000");

    public PlayerBuilder(Tables tables)
    {
        this.tables = tables;
    }

    /// <summary>
    /// "id:count,id:count" as the setting writes it.
    /// </summary>
    public static Dictionary<int, int> ParseStock(string text)
    {
        Dictionary<int, int> stock = new Dictionary<int, int>();
        foreach (string pair in text.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split(':');
            stock[int.Parse(kv[0])] = int.Parse(kv[1]);
        }
        return stock;
    }

    public void Build(ServerPlayer sp, GameWorld.Msg_c2s_CreatePlayer req)
    {
        // The two robots of role creation are the first two cards of the table.
        int cardId = req.actorIndex + 1;
        config_commander commander = tables.Get<config_commander>("config_commander")[0];

        ServerObject p = sp.Create(ClassType.GamePlayer);
        ServerObject package = sp.Create(ClassType.GamePackage);
        ServerObject[] shops = new ServerObject[6];
        for (int i = 0; i < 6; i++)
        {
            shops[i] = sp.Create(ClassType.GameShop);
        }
        ServerObject mailbox = sp.Create(ClassType.GameMailBox);
        ServerObject arena = sp.Create(ClassType.ClassType_GameArenaMember);
        ServerObject mirror = sp.Create(ClassType.GameMirrorSystem);
        ServerObject anti = sp.Create(ClassType.ClassType_GameAntiAddiction);
        ServerObject friend = sp.Create(ClassType.GameFriendMgr);

        p["accountId"] = sp.accountId;
        p["guid"] = (int)p.id;
        p["name"] = req.name;
        p["icon"] = req.icon;
        p["level"] = 1;
        p["exp"] = 0;
        p["vipLevel"] = 0;
        p["vipExp"] = 0;
        p["Package"] = package.id;
        for (int i = 0; i < 6; i++)
        {
            p["Shop" + i] = shops[i].id;
            shops[i]["Owner"] = p.id;
            shops[i]["type"] = i;
            EconomyRequests.FillShop(tables, shops[i]);
        }
        p["MailBox"] = mailbox.id;
        p["ArenaMember"] = arena.id;
        p["MirrorSystem"] = mirror.id;
        p["AntiAddiction"] = anti.id;
        int levels = tables.Count("config_level");
        p["score"] = new int[levels];
        p["count"] = new int[levels];
        p["level_reset_count"] = new int[levels];
        p["planes"] = new long[0];
        p["def_battle_reward"] = new bool[GamePlayer.MAX_DEF_LEVEL_COUNT];
        p["guides"] = new bool[tables.Count("config_guide")];
        int activities = tables.Count("config_activity");
        p["activity_buy_count"] = new int[activities];
        p["activity_battle_count"] = new int[activities];
        p["activity_open_state"] = new bool[activities];
        p["open_states"] = new bool[(int)GamePlayer.Functions.Count];
        int wk = tables.Count("config_wk");
        p["wk_state"] = new int[wk];
        p["wk_count"] = new int[wk];
        p["pay_item_count"] = new int[tables.Count("config_order")];
        p["my_key"] = string.Empty;

        // items[id - 1] is the count of item id; a new player starts with full power and the stock.
        int[] items = new int[tables.Count("config_item")];
        items[GamePlayer.ITEM_PWOER_ID - 1] = commander.maxPower;
        foreach (KeyValuePair<int, int> s in Stock)
        {
            items[s.Key - 1] += s.Value;
        }
        package["owner"] = p.id;
        package["items"] = items;
        ServerObject card = Card(sp, cardId);
        package["cards"] = new long[] { card.id };
        p["groups"] = new long[] { card.id, 0, 0, 0, 0, 0 };

        mailbox["owner"] = p.id;
        mailbox["mails"] = new long[0];
        arena["player"] = p.id;
        arena["logs"] = new long[0];
        arena["cards"] = new long[] { card.id, 0, 0, 0, 0 };
        arena["real_cards"] = new long[5];
        mirror["owner"] = p.id;
        mirror["msg"] = new string[0];
        mirror["battle_left_count"] = DungeonRequests.WorldKey(tables, "mirror_battle_count");
        mirror["buy_ticket_count"] = 0;
        mirror["bless_level"] = 0;
        mirror["current_bless_player_count"] = 0;
        friend["Owner"] = p.id;
        SocialRequests.Launch(sp, tables);
        OpenStates(sp);
    }

    /// <summary>
    /// The functions open at the player's level, from world.player_functions_open_level; a change
    /// goes out with the player's next sync.
    /// </summary>
    public void OpenStates(ServerPlayer sp)
    {
        int[] open = tables.world.player_functions_open_level ?? new int[0];
        bool[] states = sp.Player.Get<bool[]>("open_states");
        for (int i = 0; i < states.Length; i++)
        {
            bool state = i < open.Length && sp.Player.Int("level") >= open[i];
            if (states[i] != state)
            {
                states[i] = state;
                sp.Changed(sp.Player);
            }
        }
    }

    /// <summary>
    /// A new card of the player's with its two skills and its pilot with two skills.
    /// </summary>
    public ServerObject Card(ServerPlayer sp, int cardId)
    {
        config_card row = tables.Row<config_card>("config_card", cardId);
        config_driver driver = tables.Get<config_driver>("config_driver").Find(d => d.id == row.driver_id);
        ServerObject c = sp.Create(ClassType.GameCard);
        ServerObject d = sp.Create(ClassType.GameDriver);
        c["owner"] = sp.Player.id;
        c["baseId"] = cardId;
        c["level"] = 1;
        c["exp"] = 0;
        c["star"] = 1;
        c["skill1"] = Skill(sp, row.skill1, true).id;
        c["skill2"] = Skill(sp, row.skill2, true).id;
        c["driver"] = d.id;
        c["equips"] = new int[4];
        c["slots"] = new List<object>();
        d["card"] = c.id;
        d["id"] = driver.id;
        d["level"] = 1;
        // Pilot skills are learnt as GameDriver.InitCreate sets them: when the table's hd is 0.
        d["skill1"] = Skill(sp, driver.skill1, driver.hd1 == 0).id;
        d["skill2"] = Skill(sp, driver.skill2, driver.hd2 == 0).id;
        return c;
    }

    static ServerObject Skill(ServerPlayer sp, int baseId, bool learn)
    {
        ServerObject s = sp.Create(ClassType.Skill);
        s["baseId"] = baseId;
        s["level"] = 1;
        s["learn"] = learn;
        return s;
    }
}
