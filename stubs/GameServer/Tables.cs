// Part of the stand-in game server: the game's data tables, read from the same JSON files it packs into Data.unity3d.
using System.Collections.Generic;
using System.IO;
using fastJSON;

/// <summary>
/// Rows as the client's DataSet holds them: a table's row of id n is at index n - 1.
/// </summary>
public class Tables
{
    readonly string dir;
    readonly Dictionary<string, object> cache = new Dictionary<string, object>();

    public Tables(string dir)
    {
        this.dir = dir;
    }

    public string Read(string table)
    {
        return File.ReadAllText(Path.Combine(dir, table + ".json"));
    }

    public List<T> Get<T>(string table)
    {
        object rows;
        if (!cache.TryGetValue(table, out rows))
        {
            rows = JSON.ToObject<List<T>>(Read(table));
            cache[table] = rows;
        }
        return (List<T>)rows;
    }

    public T Row<T>(string table, int id) where T : class
    {
        List<T> rows = Get<T>(table);
        return id >= 1 && id <= rows.Count ? rows[id - 1] : null;
    }

    /// <summary>
    /// The table as plain JSON values (rows as dictionaries), with the keys that only the server
    /// reads; parsed once.
    /// </summary>
    public object Parsed(string table)
    {
        object parsed;
        if (!cache.TryGetValue("parsed " + table, out parsed))
        {
            parsed = JSON.Parse(Read(table));
            cache["parsed " + table] = parsed;
        }
        return parsed;
    }

    public int Count(string table)
    {
        return ((List<object>)Parsed(table)).Count;
    }

    public config_world world
    {
        get
        {
            object w;
            if (!cache.TryGetValue("config_world", out w))
            {
                w = JSON.ToObject<config_world>(Read("config_world"));
                cache["config_world"] = w;
            }
            return (config_world)w;
        }
    }
}
