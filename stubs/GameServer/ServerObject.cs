// Part of the stand-in game server: one object of a player's graph, its class number and its keys as the client loads them.
using System;
using System.Collections.Generic;

/// <summary>
/// An object as the client's OnSerialize reads it: links are ids (long, 0 for none), numbers int,
/// arrays int[], long[] or bool[], children lists of dictionaries. A sync always sends every key.
/// </summary>
public class ServerObject
{
    public readonly long id;
    public readonly int type;
    public readonly Dictionary<string, object> keys = new Dictionary<string, object>();

    public ServerObject(long id, int type)
    {
        this.id = id;
        this.type = type;
    }

    public object this[string key]
    {
        get { object v; return keys.TryGetValue(key, out v) ? v : null; }
        set { keys[key] = value; }
    }

    public int Int(string key)
    {
        object v = this[key];
        return v == null ? 0 : Convert.ToInt32(v);
    }

    public long Link(string key)
    {
        object v = this[key];
        return v == null ? 0 : Convert.ToInt64(v);
    }

    public T Get<T>(string key)
    {
        return (T)this[key];
    }

    /// <summary>
    /// The node of a sync: the id, then every key.
    /// </summary>
    public Dictionary<string, object> SyncNode()
    {
        Dictionary<string, object> node = new Dictionary<string, object>(keys);
        node["__id"] = id;
        return node;
    }
}
