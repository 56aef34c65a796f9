/*
 * Keeps a snapshot of the map in play (defense, group slot, six card ids, a hired flag, the map
 * name and per-battler position and stats) in the static Info, and writes it to or reads it from a
 * compressed JSON file under local_datapath. OnSerialize works both ways on a Document node;
 * SaveToFile and LoadFromFile wrap it with a file name built from the local player's name and
 * selected server index.
 */
using UnityEngine;
using static Document;
using System.Collections.Generic;

/// <summary>
/// Position and stats of one battler, keyed by id in MapInfo.BattlerMap.
/// </summary>
public class BattlerInfo
{
    public long id;
    public int x;
    public int y;
    public int d;
    public int hp;
    public int en;
    public int sp;
    public int rage;
}

public class MapInfo
{
    /// <summary>
    /// The single snapshot that SaveToFile writes and LoadFromFile replaces.
    /// </summary>
    public static MapInfo Info;
    public int defense;
    public int groupIndex;
    public bool hired;
    public Dictionary<long, BattlerInfo> BattlerMap;
    public long[] cards;
    public string map;

    public MapInfo()
    {
        cards = new long[6];
        BattlerMap = new Dictionary<long, BattlerInfo>();
    }

    public void OnSerialize(bool load, SNode node)
    {
        if (load)
        {
            defense = node.get("defense", defense);
            groupIndex = node.get("groupIndex", groupIndex);
            cards = node.get("cards", cards);
            hired = node.get("hired", hired);
            map = node.get("map", string.Empty);
            // Loading replaces the map rather than merging into it; a duplicate id in the node
            // makes Add throw.
            BattlerMap.Clear();
            SNode[] battlers = node.getChildren("BattlerMap");
            for (int i = 0; i < battlers.Length; i++)
            {
                BattlerInfo info = new BattlerInfo();
                info.id = battlers[i].get("id", info.id);
                info.x = battlers[i].get("x", info.x);
                info.y = battlers[i].get("y", info.y);
                info.d = battlers[i].get("d", info.d);
                info.hp = battlers[i].get("hp", info.hp);
                info.sp = battlers[i].get("sp", info.sp);
                info.en = battlers[i].get("en", info.en);
                info.rage = battlers[i].get("rage", info.rage);
                BattlerMap.Add(info.id, info);
            }
        }
        else
        {
            node.put("defense", defense);
            node.put("groupIndex", groupIndex);
            node.put("cards", cards);
            node.put("hired", hired);
            node.put("map", map);
            // Children are sized to the entry count and filled in dictionary order; loading keys
            // each entry by its id, so the order does not matter.
            SNode[] battlers = node.putChildren("BattlerMap", BattlerMap.Count);
            int i=0;
            foreach(KeyValuePair<long, BattlerInfo> pair in BattlerMap )
            {
                battlers[i].put("id", pair.Value.id);
                battlers[i].put("x", pair.Value.x);
                battlers[i].put("y", pair.Value.y);
                battlers[i].put("d", pair.Value.d);
                battlers[i].put("hp", pair.Value.hp);
                battlers[i].put("sp", pair.Value.sp);
                battlers[i].put("en", pair.Value.en);
                battlers[i].put("rage", pair.Value.rage);
                ++i;
            }
        }
    }

    public static void SaveToFile()
    {
        JSDocument doc = new JSDocument();
        JSDocument.JSNode node = new JSDocument.JSNode("map");
        Info.OnSerialize(false, node);
        string data = node.toJSONString();
        // For player name "hero" and server index 2, the file is "hero2map.txt", and LoadFromFile
        // must build the same name. Info must be set before this is called.
        string filename = GamePlayer.LocalPlayer.name + Login.selectedServerIndex + "map.txt";
        System.IO.File.WriteAllBytes(Engine.local_datapath + filename, Util.Compress(data));
    }

    public static void LoadFromFile()
    {
        // Any failure is swallowed: if an exception comes before Info is replaced, the old
        // snapshot stays; a throw inside OnSerialize leaves a partly filled new one.
        try
        {
            string filename = GamePlayer.LocalPlayer.name + Login.selectedServerIndex + "map.txt";
            string data = Util.Decompress(System.IO.File.ReadAllBytes(Engine.local_datapath + filename));
            JSDocument.JSNode map = new JSDocument.JSNode("map", data);
            Info = new MapInfo();
            Info.OnSerialize(true, map);
        }
        catch (System.Exception)
        {
        }
    }
}
