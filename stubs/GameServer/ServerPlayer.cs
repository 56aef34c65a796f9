// Part of the stand-in game server: one account's player and every object it owns, with the changes a request makes.
using System.Collections.Generic;
using System.Text;

/// <summary>
/// The account and its objects, the player first. Objects created or changed during a request are
/// sent before its ack: P 1 CreateObject for new ones, then P 0 SyncObject with every key.
/// </summary>
public class ServerPlayer
{
    static long nextId = 1000;

    public int accountId;
    public string account;
    public string password;
    public GameServer.Connection connection;
    public readonly List<ServerObject> objects = new List<ServerObject>();
    readonly Dictionary<long, ServerObject> byId = new Dictionary<long, ServerObject>();
    readonly List<ServerObject> created = new List<ServerObject>();
    readonly List<ServerObject> changed = new List<ServerObject>();

    public ServerObject Player
    {
        get { return objects.Count > 0 ? objects[0] : null; }
    }

    public ServerObject Package
    {
        get { return Get(Player.Link("Package")); }
    }

    public ServerObject Get(long id)
    {
        ServerObject o;
        return byId.TryGetValue(id, out o) ? o : null;
    }

    /// <summary>
    /// A new object of the player's: created on the client with the next flush.
    /// </summary>
    public ServerObject Create(int type)
    {
        ServerObject o = new ServerObject(nextId++, type);
        objects.Add(o);
        byId[o.id] = o;
        created.Add(o);
        return o;
    }

    public void Destroy(ServerObject o)
    {
        objects.Remove(o);
        byId.Remove(o.id);
        created.Remove(o);
        changed.Remove(o);
    }

    public void Changed(ServerObject o)
    {
        if (!created.Contains(o) && !changed.Contains(o))
        {
            changed.Add(o);
        }
    }

    public int Item(int id)
    {
        int[] items = Package.Get<int[]>("items");
        return id >= 1 && id <= items.Length ? items[id - 1] : 0;
    }

    public void AddItem(int id, int count)
    {
        Package.Get<int[]>("items")[id - 1] += count;
        Changed(Package);
        // Diamonds taken are counted for the spending rewards.
        if (id == GamePlayer.ITEM_DIAMOND_ID && count < 0)
        {
            Player["diamond_spent"] = Player.Int("diamond_spent") - count;
            Changed(Player);
        }
    }

    /// <summary>
    /// Takes count of an item if the player has them; false when it has too few.
    /// </summary>
    public bool Pay(int id, int count)
    {
        if (Item(id) < count)
        {
            return false;
        }
        AddItem(id, -count);
        return true;
    }

    /// <summary>
    /// A NetSerialize document of the given objects.
    /// </summary>
    public static string Document(IList<ServerObject> list)
    {
        List<object> types = new List<object>();
        List<object> nodes = new List<object>();
        foreach (ServerObject o in list)
        {
            Dictionary<string, object> t = new Dictionary<string, object>();
            t["__id"] = o.id;
            t["__type"] = o.type;
            types.Add(t);
            nodes.Add(o.keys);
        }
        Dictionary<string, object> doc = new Dictionary<string, object>();
        doc["classTypes"] = types;
        doc["objects"] = nodes;
        return fastJSON.JSON.ToJSON(doc);
    }

    /// <summary>
    /// The whole player as login sends it; what was pending is in it, so nothing stays to send.
    /// </summary>
    public byte[] PlayerData()
    {
        created.Clear();
        changed.Clear();
        return Encoding.UTF8.GetBytes(Document(objects));
    }

    /// <summary>
    /// Adds the pending creations and syncs to frames, addressed to the player.
    /// </summary>
    public void Flush(List<Msg> frames)
    {
        if (created.Count > 0)
        {
            GamePlayer.Msg_s2c_CreateObject create = new GamePlayer.Msg_s2c_CreateObject();
            create.data = Document(created);
            frames.Add(new Msg(Player.id, (int)GamePlayer.MsgType.eMT_s2c_CreateObject, create));
            created.Clear();
        }
        if (changed.Count > 0)
        {
            List<object> nodes = new List<object>();
            foreach (ServerObject o in changed)
            {
                nodes.Add(o.SyncNode());
            }
            Dictionary<string, object> doc = new Dictionary<string, object>();
            doc["objects"] = nodes;
            GamePlayer.Msg_s2c_SyncObject sync = new GamePlayer.Msg_s2c_SyncObject();
            sync.data = fastJSON.JSON.ToJSON(doc);
            frames.Add(new Msg(Player.id, (int)GamePlayer.MsgType.eMI_s2c_SyncObject, sync));
            changed.Clear();
        }
    }
}
