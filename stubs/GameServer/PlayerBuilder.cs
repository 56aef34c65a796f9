// Stand-in for the game server's player creation: builds a new player as a NetSerialize document.
using System.Collections.Generic;
using System.IO;
using fastJSON;

/// <summary>
/// A new player as the client decodes it (classTypes with __id/__type, then one node an object,
/// links by id): the player, its package, six shops, mailbox, arena member, mirror system,
/// anti-addiction and friend manager, and the starter card of the chosen robot with its two skills
/// and its pilot with two skills. Arrays are sized to the tables of the data folder.
/// </summary>
public class PlayerBuilder
{
    const int PLAYER = 0, PACKAGE = 1, SHOP0 = 2, MAILBOX = 8, ARENA = 9, MIRROR = 10, ANTI = 11, FRIEND = 12, CARD = 13, DRIVER = 16;
    static readonly int[] types = {
        ClassType.GamePlayer, ClassType.GamePackage,
        ClassType.GameShop, ClassType.GameShop, ClassType.GameShop, ClassType.GameShop, ClassType.GameShop, ClassType.GameShop,
        ClassType.GameMailBox, ClassType.ClassType_GameArenaMember, ClassType.GameMirrorSystem,
        ClassType.ClassType_GameAntiAddiction, ClassType.GameFriendMgr,
        ClassType.GameCard, ClassType.Skill, ClassType.Skill, ClassType.GameDriver, ClassType.Skill, ClassType.Skill,
    };

    readonly string dataDir;
    long nextId = 1000;

    public PlayerBuilder(string dataDir)
    {
        this.dataDir = dataDir;
    }

    string Read(string table)
    {
        return File.ReadAllText(Path.Combine(dataDir, table + ".json"));
    }

    int Count(string table)
    {
        return ((List<object>)JSON.Parse(Read(table))).Count;
    }

    public JSDocument.JSNode Build(int accountId, GameWorld.Msg_c2s_CreatePlayer req)
    {
        // The two robots of role creation are the first two cards of the table.
        int cardId = req.actorIndex + 1;
        config_card card = JSON.ToObject<List<config_card>>(Read("config_card"))[cardId - 1];
        config_driver driver = JSON.ToObject<List<config_driver>>(Read("config_driver")).Find(d => d.id == card.driver_id);
        config_commander commander = JSON.ToObject<List<config_commander>>(Read("config_commander"))[0];

        JSDocument.JSNode root = new JSDocument.JSNode("root");
        Document.SNode[] head = root.putChildren("classTypes", types.Length);
        long[] ids = new long[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            ids[i] = nextId++;
            head[i].put("__id", ids[i]);
            head[i].put("__type", types[i]);
        }
        Document.SNode[] o = root.putChildren("objects", types.Length);

        Document.SNode p = o[PLAYER];
        p.put("accountId", accountId);
        p.put("guid", (int)ids[PLAYER]);
        p.put("name", req.name);
        p.put("icon", req.icon);
        p.put("level", 1);
        p.put("Package", ids[PACKAGE]);
        for (int i = 0; i < 6; i++)
        {
            p.put("Shop" + i, ids[SHOP0 + i]);
            o[SHOP0 + i].put("Owner", ids[PLAYER]);
            o[SHOP0 + i].put("type", i);
            o[SHOP0 + i].put("goods", new int[0]);
            o[SHOP0 + i].put("sold", new bool[0]);
        }
        p.put("MailBox", ids[MAILBOX]);
        p.put("ArenaMember", ids[ARENA]);
        p.put("MirrorSystem", ids[MIRROR]);
        p.put("AntiAddiction", ids[ANTI]);
        p.put("groups", new long[] { ids[CARD], 0, 0, 0, 0, 0 });
        int levels = Count("config_level");
        p.put("score", new int[levels]);
        p.put("count", new int[levels]);
        p.put("level_reset_count", new int[levels]);
        p.put("planes", new long[0]);
        p.put("def_battle_reward", new bool[GamePlayer.MAX_DEF_LEVEL_COUNT]);
        p.put("guides", new bool[Count("config_guide")]);
        int activities = Count("config_activity");
        p.put("activity_buy_count", new int[activities]);
        p.put("activity_battle_count", new int[activities]);
        p.put("activity_open_state", new bool[activities]);
        p.put("open_states", new bool[(int)GamePlayer.Functions.Count]);
        int wk = Count("config_wk");
        p.put("wk_state", new int[wk]);
        p.put("wk_count", new int[wk]);
        p.put("pay_item_count", new int[Count("config_order")]);
        p.put("my_key", string.Empty);

        // items[id - 1] is the count of item id; a new player starts with full power.
        int[] items = new int[Count("config_item")];
        items[GamePlayer.ITEM_PWOER_ID - 1] = commander.maxPower;
        o[PACKAGE].put("items", items);
        o[PACKAGE].put("cards", new long[] { ids[CARD] });

        o[MAILBOX].put("owner", ids[PLAYER]);
        o[MAILBOX].put("mails", new long[0]);
        o[ARENA].put("player", ids[PLAYER]);
        o[ARENA].put("logs", new long[0]);
        o[ARENA].put("cards", new long[] { ids[CARD], 0, 0, 0, 0 });
        o[ARENA].put("real_cards", new long[5]);
        o[MIRROR].put("owner", ids[PLAYER]);
        o[MIRROR].put("msg", new string[0]);
        o[FRIEND].put("Owner", ids[PLAYER]);

        Document.SNode c = o[CARD];
        c.put("owner", ids[PLAYER]);
        c.put("baseId", cardId);
        c.put("level", 1);
        c.put("star", 1);
        c.put("skill1", ids[CARD + 1]);
        c.put("skill2", ids[CARD + 2]);
        c.put("driver", ids[DRIVER]);
        c.put("equips", new int[4]);
        c.putChildren("slots", 0);
        Skill(o[CARD + 1], card.skill1, true);
        Skill(o[CARD + 2], card.skill2, true);

        Document.SNode d = o[DRIVER];
        d.put("card", ids[CARD]);
        d.put("id", driver.id);
        d.put("level", 1);
        d.put("skill1", ids[DRIVER + 1]);
        d.put("skill2", ids[DRIVER + 2]);
        // Pilot skills are learnt as GameDriver.InitCreate sets them: when the table's hd is 0.
        Skill(o[DRIVER + 1], driver.skill1, driver.hd1 == 0);
        Skill(o[DRIVER + 2], driver.skill2, driver.hd2 == 0);
        return root;
    }

    static void Skill(Document.SNode node, int baseId, bool learn)
    {
        node.put("baseId", baseId);
        node.put("level", 1);
        node.put("learn", learn);
    }
}
