/*
 * Holds the game's static configuration tables in static fields and keeps the local data files in
 * step with the server. FileListFromServer fetches the server list and the server's crc list,
 * compares it with the local crc.txt and queues changed files in NeedUpdateFileList.
 * UpdateDataFromServer then downloads the queued files and rewrites crc.txt after each one.
 * LoadDataFromFile opens the Data.unity3d bundle, parses each JSON table into its field and builds
 * the lookup dictionaries, so the Get methods only work after it has finished. text resolves
 * display strings for the current language, and UserSetting holds client preferences and applies
 * quality and volume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 游戏内的静态数据
/// </summary>
public class DataSet
{
    /// <summary>
    /// Every table below stays null until LoadDataFromFile assigns it, so a lookup called before
    /// loading fails on the null list instead of returning null.
    /// </summary>
    public static List<config_drop> drop;
	public static List<config_card_pic> card_pic;
	public static List<config_wk> wk;
    public static List<config_tip> tip;
    public static List<config_super_evolution> super_evolution;
    public static List<config_military_rank> military_rank;
    public static List<config_driver> driver;
    public static List<config_card> card;
    public static List<config_cardexp> cardexp;
    public static List<config_commander> commander;
    public static List<config_equip> equip;
    /// <summary>
    /// Keyed by suit id; each entry holds the item ids, not equip ids, of the equip items whose
    /// equip row carries that suit.
    /// </summary>
    public static Dictionary<int, equip_suit> equip_suits;
    public static List<config_item> item;
    public static List<config_monster> monster;
    public static List<config_skill> skill;
    public static List<config_state> state;
    public static List<config_suit> suit;
    /// <summary>
    /// Filled by FileListFromServer with the recommended servers first and the common servers after
    /// them.
    /// </summary>
    public static List<config_server> server;
    /// <summary>
    /// Raw response text from UpdateNotice; it keeps its previous value when the request fails.
    /// </summary>
    public static string notice;
    public static List<config_level> level;
    public static List<config_effect> effect;
    public static List<config_shop> shop;
    public static List<config_name> name;
    public static List<config_task> task;
    public static List<config_script> script;
    public static List<config_arena> arena;
    public static List<config_plane> plane;
    public static config_world world;
    public static List<config_defense> defense;
    /// <summary>
    /// Maps each defense id to its def_level rows in file order; every defense id gets an entry,
    /// which may be an empty list.
    /// </summary>
    public static Dictionary<int, List<config_def_level>> defLevelMap;
    public static List<config_activity> activity;
    public static List<config_buygold> buygold;
    public static List<config_activity_level> activity_levels;
    public static List<config_vip> vip;
    public static List<config_guide> guide;
    public static List<config_guide_detail> guide_detail;
    public static List<config_order> order;
    public static List<config_mirror_level> mirror_level;
    /// <summary>
    /// Keyed by the id field of each platform row, so ids need not be contiguous; a repeated id
    /// keeps the last row.
    /// </summary>
    public static Dictionary<int, config_platform> platform;
    public static List<config_mirror_bless> mirror_bless;
    /// <summary>
    /// Keyed by localization id; a repeated id in the file keeps the last row.
    /// </summary>
    public static Dictionary<string, config_localization> localization;
    /// <summary>
    /// Filled lazily by text() with two built-in entries, so the download-failed and ok texts can
    /// be shown before config_localization is loaded.
    /// </summary>
    static Dictionary<string, config_localization> default_text;
    public static List<config_turn> configturn;
    /// <summary>
    /// Set by FileListFromServer: false when the server list or the server crc list cannot be
    /// fetched, and true once the hash comparison has run.
    /// </summary>
    public static bool UpdateFileResult;
    /// <summary>
    /// Running total of the size of each file added to NeedUpdateFileList; for example, queued
    /// files of 100 and 250 add 350.
    /// </summary>
    public static int NeedUpdateFileSize;
    public static List<UpdateFileInfo> NeedUpdateFileList;
	/// <summary>
	/// Resolves an id in three tiers: the loaded localization table, then the built-in defaults,
	/// then the id itself. The language none, or any other unlisted value, falls to the
	/// simplified_chinese text.
	/// </summary>
	public static string text(string id)
	{
		// A null id returns early because Dictionary.ContainsKey throws on a null key.
		if (id == null)
			return "None";

		// The defaults are built only on the first call and reused afterwards.
		if (default_text == null)
		{
			default_text = new Dictionary<string, config_localization>();

			config_localization local = new config_localization();

			local.id = "client_engine_0";
			local.simplified_chinese = "下载失败，请检查您的网络";
			local.traditional_chinese = "下载失败，请检查您的网络";
			local.english = "download failed,please check your network";
			default_text[local.id] = local;

			local = new config_localization();
			local.id = "client_engine_ok";
			local.simplified_chinese = "确定";
			local.traditional_chinese = "确定";
			local.english = "ok";
			default_text[local.id] = local;

		}
		// The loaded table is checked first, so a loaded row with the same id overrides a built-in
		// default.
		if (localization != null && localization.ContainsKey(id))
		{
			switch (Engine.Setting.langulage)
			{
				case UserSetting.Langulage.simplified_chinese: return localization[id].simplified_chinese;
				case UserSetting.Langulage.traditional_chinese: return localization[id].traditional_chinese;
				case UserSetting.Langulage.english: return localization[id].english;
				default: return localization[id].simplified_chinese;
			}
		}
		else if (default_text.ContainsKey(id))
		{
			switch (Engine.Setting.langulage)
			{
				case UserSetting.Langulage.simplified_chinese: return default_text[id].simplified_chinese;
				case UserSetting.Langulage.traditional_chinese: return default_text[id].traditional_chinese;
				case UserSetting.Langulage.english: return default_text[id].english;
				default: return default_text[id].simplified_chinese;
			}
		}
		else
		{
			// An unknown id is shown as its own key text rather than failing.
			return id;
		}
	}
	/// <summary>
	/// Returns every drop row whose group equals id, in table order. A group with no rows gives an
	/// empty list, while 0 or a negative id gives null.
	/// </summary>
	public static List<config_drop> Getconfigdrop(int id)
	{
		if (id > 0){
			return drop.FindAll (a => a.group == id);
		}

		return null;
	}

	public static config_card_pic GetCardPic(int id)
	{
		// Most tables are looked up by position: id n is element n-1, so ids must be 1-based and
		// match the row order. For example, GetCardPic(3) returns card_pic[2]; 0, negative ids and ids
		// past the count give null.
		if (id > 0 && id <= card_pic.Count){
			return card_pic[id-1];
		}
		return null;
	}
	/// <summary>
	/// Zero-based, unlike most lookups here: id 0 returns configturn[0], and an id equal to Count
	/// gives null.
	/// </summary>
	public static config_turn GetchoukaPic(int id)
	{
		if(id>=0 && id <configturn.Count)
		{return configturn[id];}   
		return null;
	}
    /// <summary>
    /// Uses the dictionary built during loading, so the id is the row's own id field rather than a
    /// position.
    /// </summary>
    public static config_platform GetPlatform(int id)
    {
        if (platform.ContainsKey(id))
        {
            return platform[id];
        }
        return null;
    }
	public static config_mirror_bless GetMirrorBless(int id)
	{
		if (id > 0 && id <= mirror_bless.Count)
		{
			return mirror_bless[id - 1];
		}
		return null;
	}
    public static config_mirror_level GetMirrorLevel(int id)
    {
        if (id > 0 && id <= mirror_level.Count)
        {
            return mirror_level[id - 1];
        }
        return null;
    }
    public static config_super_evolution GetSuperEvolution(int id)
    {
        if (id > 0 && id <= super_evolution.Count)
        {
            return super_evolution[id-1];
        }
        return null;
    }
	/// <summary>
	/// The id must still lie in 1..Count, but the row is then found by matching its id field rather
	/// than by position.
	/// </summary>
	public static config_driver GetDriver(int id)
	{
		if (id > 0 && id <= driver.Count)
		{
            return driver.Find(a => a.id == id);
		}
		return null;
	}
    public static config_order GetOrder(int id)
    {
        if (id > 0 && id <= order.Count)
        {
            return order[id - 1];
        }
        return null;
    }

    /// <summary>
    /// Zero-based: vipLevel 0 returns the first row, and vipLevel equal to Count gives null.
    /// </summary>
    public static config_vip GetVip(int vipLevel)
    {
        if (vipLevel >=0 && vipLevel < vip.Count)
        {
            return vip[vipLevel];
        }
        return null;
    }

    public static config_activity GetActivity(int id)
    {
        if (id > 0 && id <= activity.Count)
        {
            return activity[id - 1];
        }
        return null;
    }

    /// <summary>
    /// Zero-based like GetVip: id 0 is the first row.
    /// </summary>
    public static config_buygold GetBuyGold(int id)
    {
        if (id >= 0 && id < buygold.Count)
        {
            return buygold[id];
        }
        return null;
    }

    public static config_activity_level GetActivityLevel(int id)
    {
        if (id > 0 && id <= activity_levels.Count)
        {
            return activity_levels[id - 1];
        }
        return null;
    }

    public static config_defense GetDefense(int id)
    {
        if (id > 0 && id <= defense.Count)
        {
            return defense[id - 1];
        }
        return null;
    }

    public static config_plane GetPlane(int id)
    {
        if (id > 0 && id <= plane.Count)
        {
            return plane[id - 1];
        }
        return null;
    }

	/// <summary>
	/// Error codes are looked up as localization ids through text, so an unknown code comes back
	/// unchanged.
	/// </summary>
	public static string GetErrorString (string error_code)
	{
		return text (error_code);
	}

    public static config_script GetScript(int id)
    {
        if (id > 0 && id <= script.Count)
        {
            return script[id - 1];
        }
        return null;
    }

    /// <summary>
    /// Out-of-range non-zero ids are logged as errors, while 0 returns null silently, so 0 can mean
    /// no card.
    /// </summary>
    public static config_card GetCard(int id)
    {
        if (id > 0 && id <= card.Count)
        {
            return card[id - 1];
        }
        if (id != 0)
            Debug.LogError("Not Card Base Id " + id);
        return null;
    }

   

    public static config_equip GetEquip(int id)
    {
        if (id > 0 && id <= equip.Count)
        {
            return equip[id - 1];
        }
        return null;
    }

    public static config_item GetItem(int id)
    {
        if (id > 0 && id <= item.Count)
        {
            return item[id - 1];
        }
        return null;
    }

    public static config_monster GetMonster(int id)
    {
        if (id > 0 && id <= monster.Count)
        {
            return monster[id - 1];
        }
        return null;
    }

    public static config_skill GetSkill(int id)
    {
        if (id > 0 && id <= skill.Count)
        {
            return skill[id - 1];
        }
        return null;
    }

    public static config_state GetState(int id)
    {
        if (id > 0 && id <= state.Count)
        {
            return state[id - 1];
        }
        return null;
    }

    public static config_suit GetSuit(int id)
    {
        if (id > 0 && id <= suit.Count)
        {
            return suit[id - 1];
        }
        return null;
    }

    public static config_level GetLevel(int id)
    {
        if (id > 0 && id <= level.Count)
        {
            return level[id - 1];
        }
        return null;
    }

    public static config_effect GetEffect(int id)
    {
        if (id > 0 && id <= effect.Count)
        {
            return effect[id - 1];
        }
        return null;
    }

    public static config_shop GetShop(int id)
    {
        if (id > 0 && id <= shop.Count)
        {
            return shop[id - 1];
        }
        return null;
    }

    public static config_task GetTask(int id)
    {
        if (id > 0 && id <= task.Count)
        {
            return task[id - 1];
        }
        return null;
    }
    /// <summary>
    /// Usable only inside LoadDataFromFile: it is assigned once the bundle is created and unloaded
    /// at the end, so LoadData works only in that window.
    /// </summary>
    public static AssetBundle bundle;
    /// <summary>
    /// Loads the named TextAsset from bundle and parses its text with fastJSON into T. If
    /// bundle.Load returns null for a missing name, reading data.text throws.
    /// </summary>
    private static T LoadData<T>(string fileName)
    {
        
        TextAsset data = bundle.Load(fileName, typeof(TextAsset)) as TextAsset;
        return fastJSON.JSON.ToObject<T>(data.text);
    }

    /// <summary>
    /// percent runs from 0 to 1; msg is the text to display alongside it.
    /// </summary>
    public delegate void UpdateProgress(float percent,string msg);

    /// <summary>
    /// Coroutine that reads Data.unity3d from local_datapath into memory, waits for the bundle,
    /// then parses the tables in groups. It reports progress and yields one frame between groups so
    /// the display can update while loading.
    /// </summary>
    public static IEnumerator LoadDataFromFile(UpdateProgress up)
    {
        var bundleRequest = AssetBundle.CreateFromMemory(System.IO.File.ReadAllBytes(Engine.local_datapath + "Data.unity3d"));
        Commom.Debug(Engine.local_datapath);
        Commom.Debug(Engine.local_datapath + "Data.unity3d");
        // assetBundle is only ready once the creation request has completed, so the wait must come
        // before reading it.
        yield return bundleRequest;
        Debug.Log("load finished");
        bundle = bundleRequest.assetBundle;

        up(0, "loading 0%");
        yield return null;

        tip = LoadData<List<config_tip>>("config_tip");
        super_evolution = LoadData<List<config_super_evolution>>("config_super_evolution");
        military_rank = LoadData<List<config_military_rank>>("config_military_rank");
        driver = LoadData<List<config_driver>>("config_driver");
        vip = LoadData<List<config_vip>>("config_vip");       
		card = LoadData<List<config_card>>("config_card");
        up(0.05f, "loading 5%");
        yield return null;
        task = LoadData<List<config_task>>("config_task");
        up(0.1f, "loading 10%");
        yield return null;
        cardexp = LoadData<List<config_cardexp>>("config_cardexp");	
        drop = LoadData<List<config_drop>>("config_drop");
        Debug.Log("drop加载完成");
        up(0.2f, "loading 20%");
        yield return null;
        commander = LoadData<List<config_commander>>("config_commander");		
        up(0.3f, "loading 30%");
        yield return null;
        equip = LoadData<List<config_equip>>("config_equip");
        up(0.35f, "loading 35%");
        yield return null;

        // Turns the platform list into a dictionary for GetPlatform; a later row with the same id
        // overwrites an earlier one.
        List<config_platform> pt_list = LoadData<List<config_platform>>("config_platform");
        platform = new Dictionary<int, config_platform>();
        for (int i = 0; i < pt_list.Count; i++)
        {
            platform[pt_list[i].id] = pt_list[i];
        }

        up(0.4f, "loading 40%");
        yield return null;
        configturn = LoadData<List<config_turn>>("config_turn");
		item = LoadData<List<config_item>> ("config_item");	
        up(0.5f, "loading 50%");
        yield return null;
        monster = LoadData<List<config_monster>>("config_monster");
        up(0.55f, "loading 55%");
        yield return null;
        name = LoadData<List<config_name>>("config_name");
        up(0.58f, "loading 58%");
        yield return null;
        skill = LoadData<List<config_skill>>("config_skill");
        up(0.6f, "loading 60%");
        yield return null;
        state = LoadData<List<config_state>>("config_state");
        up(0.65f, "loading 65%");
        yield return null;
        suit = LoadData<List<config_suit>>("config_suit");
        up(0.7f, "loading 70%");
        yield return null;

        order = LoadData<List<config_order>>("config_order");
        up(0.72f, "loading 72%");
        yield return null;
        up(0.75f, "loading 70%");
        yield return null;
        level = LoadData<List<config_level>>("config_level");
        up(0.8f, "loading 80%");
        yield return null;
        effect = LoadData<List<config_effect>>("config_effect");
        up(0.9f, "loading 90%");
        yield return null;

        activity = LoadData<List<config_activity>>("config_activity");
        buygold = LoadData<List<config_buygold>>("config_buygold");
        activity_levels = LoadData<List<config_activity_level>>("config_activity_level");
        shop = LoadData<List<config_shop>>("config_shop");
        up(0.95f, "loading 95%");
        yield return null;
        arena = LoadData<List<config_arena>>("config_arena");
        up(0.98f, "loading 98%");
        yield return null;
        // No progress is reported after 0.98, and the remaining tables load without yielding.
        wk = LoadData<List<config_wk>>("config_wk");
		card_pic = LoadData<List<config_card_pic> >("config_card_pic");
		Debug.Log ("加载成就系统数据完成");

        plane = LoadData<List<config_plane>>("config_plane");
        // Script rows come from the scripts array of a Project object rather than from a plain
        // list.
        script = new List<config_script>();
        script.AddRange(LoadData<Project>("script").scripts);

        world = LoadData<config_world>("config_world");

        guide = LoadData<List<config_guide>>("config_guide");
        guide_detail = LoadData<List<config_guide_detail>>("config_guide_detail");

        mirror_level = LoadData<List<config_mirror_level>>("config_mirror_level");

        mirror_bless = LoadData<List<config_mirror_bless>>("config_mirror_bless");

        // Builds the id-keyed dictionary that text() consults before its built-in defaults.
        List<config_localization> locs = LoadData<List<config_localization>>("config_localization");
        localization = new Dictionary<string,config_localization>();
        for (int i = 0; i < locs.Count; i++)
        {
            localization[locs[i].id] = locs[i];
        }

        defense = LoadData<List<config_defense>>("config_defense");
        List<config_def_level> def_level = LoadData<List<config_def_level>>("config_def_level");

        defLevelMap = new Dictionary<int, List<config_def_level>>();
        // An empty list is created first for every defense id, so a defense with no levels still
        // has an entry.
        for (int i = 0; i < defense.Count; i++)
        {
            defLevelMap[defense[i].id] = new List<config_def_level>();
        }
        // Each def_level row is appended under its defId. A defId with no matching defense row
        // makes the indexer throw KeyNotFoundException, so config_def_level may only reference ids
        // present in config_defense.
        for (int i = 0; i < def_level.Count; i++)
        {
            defLevelMap[def_level[i].defId].Add(def_level[i]);
        }

        // Must run after item and equip are loaded. Each EQUIP item's arg1 is resolved as an equip
        // id through GetEquip, a suit_id of 0 means no suit, and the ContainsKey check builds each
        // suit only once, even when many items share it.
        equip_suits = new Dictionary<int, equip_suit>();
        foreach (config_item it in DataSet.item)
        {
            if (it.type == config_item.Ttype.EQUIP)
            {
                config_equip e = GetEquip(it.arg1);
                if (e.suit_id != 0 && !equip_suits.ContainsKey(e.suit_id))
                {
                    equip_suit s = new equip_suit();
                    s.suit = e.suit_id;
                    s.items = FindSuitEquip(e.suit_id);
                    equip_suits[s.suit] = s;
                }
            }
        }

        // Unload(true) frees the bundle and the assets taken from it. The tables have already been
        // parsed into new objects, so they remain usable.
        bundle.Unload(true);
    }

    /// <summary>
    /// Returns, in item-table order, the ids of the EQUIP items whose equip row has suitId. All
    /// items are rescanned for each suit, so the work grows with suits times items.
    /// </summary>
    static List<int> FindSuitEquip(int suitId)
    {
        List<int> ret = new List<int>();
        foreach (config_item it in DataSet.item)
        {
            if (it.type == config_item.Ttype.EQUIP)
            {
                config_equip e = GetEquip(it.arg1);
                if (e.suit_id == suitId)
                {
                    ret.Add(it.id);
                }
            }
        }
        return ret;
    }

    /// <summary>
    /// Parses an XML list in which each child element of the root carries name and md5 attributes,
    /// and maps name to md5; a repeated name keeps the last md5.
    /// </summary>
    public static System.Collections.Generic.Dictionary<string, string> LoadFileHash(byte[] binaryData)
    {
        System.Collections.Generic.Dictionary<string, string> datas = new System.Collections.Generic.Dictionary<string, string>();
        System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
        // With no resolver, external resources referenced by the document are not fetched during
        // Load.
        xmlDoc.XmlResolver = null;
        xmlDoc.Load(new System.IO.MemoryStream(binaryData));
        System.Xml.XmlElement xmlRoot = xmlDoc.DocumentElement;
        // The first child is cast directly, so a comment or processing instruction in that
        // position throws. Later siblings use as, so the loop stops at the first sibling that is
        // not an element.
        for (System.Xml.XmlElement agent = (System.Xml.XmlElement)xmlRoot.FirstChild; agent != null; agent = agent.NextSibling as System.Xml.XmlElement)
        {
            datas[agent.GetAttribute("name")] = agent.GetAttribute("md5");
        }
        return datas;
    }

    public static IEnumerator UpdateNotice()
    {
        // The language is sent as its numeric enum value, so none sends -1 and simplified_chinese
        // sends 0.
        string url = Engine.server_rootpath + "GetNotice?type=" + (int)Engine.Setting.langulage;
        Debug.Log("---请求公告" + url);
        WWW wwwNotice = new WWW(url);

        yield return wwwNotice;

        if (!string.IsNullOrEmpty(wwwNotice.error))
        {
            Debug.LogWarning("Load Notice Failed " + wwwNotice.error);
            wwwNotice.Dispose();
            yield break;
        }
        notice = wwwNotice.text;
        wwwNotice.Dispose();
    }

    /// <summary>
    /// Must run before UpdateDataFromServer, because it fills server, filehash_local,
    /// NeedUpdateFileList and NeedUpdateFileSize. On a failed request it sets UpdateFileResult to
    /// false, reports progress 1 with the download-failed text and stops.
    /// </summary>
    public static IEnumerator FileListFromServer(UpdateProgress up)
    {
        string server_datapath = Engine.server_datapath;
        string local_datapath = Engine.local_datapath;
		string version = Engine.Instance != null? Engine.Instance.ClientVersion : string.Empty;
        using (WWW wwwServerList = new WWW(Engine.server_rootpath + "GetServerList?version=" + version + "&platform=" + SDK.platformId))
        {
            //获取服务器列表
            yield return wwwServerList;
            if (!string.IsNullOrEmpty(wwwServerList.error))
            {
                Debug.LogWarning("Load ServerList Failed " + wwwServerList.error);
                UpdateFileResult = false;
                up(1, DataSet.text("client_engine_0"));
                yield break;
            }
            config_server_list sl = Util.ToObject<config_server_list>(wwwServerList.text);
            server = new List<config_server>();
            // Outside test mode, only servers with test equal to 0 are kept; in test mode, every
            // server is kept.
            for (int i = 0; i < sl.recommend.Length; i++)
            {
                if (!Engine.Instance.test)
                {
                    if (sl.recommend[i].test == 0)
                    { server.Add(sl.recommend[i]); }
                }
                else
                { server.Add(sl.recommend[i]); }
            }
            for (int i = 0; i < sl.common.Length; i++)
            {
                if (!Engine.Instance.test)
                {
                    if (sl.common[i].test == 0)
                    { server.Add(sl.common[i]); }
                }
                else
                { server.Add(sl.common[i]); }
            }
        }
        byte[] server_crc_data = null;

        Dictionary<string, UpdateFileInfo> filehash_server = new Dictionary<string, UpdateFileInfo>();
        // Recreated on each run, so the comparison reflects only what is read from disk below.
        filehash_local = new Dictionary<string, UpdateFileInfo>();

        NeedUpdateFileList = new List<UpdateFileInfo>();

        Debug.Log("Load Server FileHash");
        using (WWW wwwServer = new WWW(server_datapath + "crc.txt"))
        {
            //请求刷新数据
            yield return wwwServer;
            if (!string.IsNullOrEmpty(wwwServer.error))
            {
                UpdateFileResult = false;
                up(1, DataSet.text("client_engine_0"));
                yield break;
            }

            var content = System.Text.Encoding.UTF8.GetString(wwwServer.bytes);

            ServerFileList serverFileInfos = Util.ToObject<ServerFileList>(content);

            // Server entries are keyed by file name; a repeated name keeps the last entry.
            for (int i = 0; i < serverFileInfos.filehash.Length; i++)
            {
                filehash_server[serverFileInfos.filehash[i].name] = serverFileInfos.filehash[i];
            }

            server_crc_data = wwwServer.bytes;
        }
        Debug.Log("Load Local FileHash");
        //请求本地文件列表
        try
        {
            // A missing or unreadable local crc.txt is caught and logged, which leaves
            // filehash_local empty, so every server file is then queued for download.
            ServerFileList localFileInfos = Util.ToObject<ServerFileList>(System.IO.File.ReadAllText(local_datapath + "crc.txt"));
            for (int i = 0; i < localFileInfos.filehash.Length; i++)
            {
                filehash_local[localFileInfos.filehash[i].name] = localFileInfos.filehash[i];
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }

        Debug.Log("Check FileHash");
        //检查更新信息
        foreach (var data in filehash_server)
        {
            // A file is queued when it is absent locally or its crc differs. Files that exist only
            // locally are left alone.
            if (!filehash_local.ContainsKey(data.Key) ||
                filehash_local[data.Key].crc != data.Value.crc)
            {
                NeedUpdateFileList.Add(data.Value);
                NeedUpdateFileSize += data.Value.size;
            }
        }

        UpdateFileResult = true;
    }

    /// <summary>
    /// Writes the whole filehash_local map to crc.txt, replacing the file, in the ServerFileList
    /// form that FileListFromServer reads back.
    /// </summary>
    static void SaveLocalFileHash()
    {
        ServerFileList filelist = new ServerFileList();
        List<UpdateFileInfo> fi = new List<UpdateFileInfo>();
        
        foreach(var d in filehash_local.Values)
        {
            fi.Add(d);
        }
        filelist.filehash = fi.ToArray();
        byte[] download_data = Util.ToBytes(filelist);
        using (System.IO.FileStream fs = new System.IO.FileStream(Engine.local_datapath + "crc.txt", System.IO.FileMode.Create))
        {
            fs.Write(download_data, 0, download_data.Length);
            fs.Flush();
            fs.Close();
        }
    }

    /// <summary>
    /// Downloads each queued file in order and writes it under local_datapath. It needs
    /// FileListFromServer to have filled NeedUpdateFileList and filehash_local first.
    /// </summary>
    public static IEnumerator UpdateDataFromServer(UpdateProgress up)
    {
        string server_datapath = Engine.server_datapath;
        string local_datapath = Engine.local_datapath;

        for (int i = 0; i < NeedUpdateFileList.Count; i++)
        {			
			Debug.Log ("Load File " + NeedUpdateFileList [i].name);
			// Names that resolve outside local_datapath are logged and skipped. Their hash is
			// never recorded, so they are queued again on the next check.
			if (!IsInsideDataPath(local_datapath, local_datapath + NeedUpdateFileList [i].name))
			{
				UnityEngine.Debug.LogError("Invalid file name: " + NeedUpdateFileList [i].name);
				continue;
			}
			using (WWW wwwData = new WWW(server_datapath + NeedUpdateFileList [i].name))
			{
            //请求刷新数据
            yield return wwwData;
			byte[] ddata = null;
            if (!string.IsNullOrEmpty(wwwData.error))
            {
				UnityEngine.Debug.LogError(wwwData.error + ":" + server_datapath + NeedUpdateFileList [i].name);
				// On a failed download, the hashes recorded so far are saved before stopping, so
				// files already written are not fetched again.
				SaveLocalFileHash ();
                yield break;
			}
			ddata = wwwData.bytes;
			// Progress is the share of files finished before this one: for the fourth of 10 files,
			// i is 3, giving 0.3 and Loading 30%.
			float v = (float)i / NeedUpdateFileList.Count;
			up(v, "Loading " + ((int)(v * 100))+ "%");
            string path = local_datapath + NeedUpdateFileList[i].name;
				// A name with a slash needs its folder first; for example, a/b.bin creates
				// local_datapath + a if it does not exist.
				int index = NeedUpdateFileList [i].name.LastIndexOf ('/');
				if (index != -1) {
					string dir = local_datapath + NeedUpdateFileList [i].name.Substring (0, index);
					if (!System.IO.Directory.Exists (dir)) {
						System.IO.Directory.CreateDirectory (dir);
					}
				}
            using (System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Create))
            {
                fs.Write(ddata, 0, ddata.Length);
                fs.Flush();
                fs.Close();
            }
            // The hash is recorded and saved after each file, so an interrupted run keeps every
            // file it completed.
            filehash_local[NeedUpdateFileList[i].name] = NeedUpdateFileList[i];
            SaveLocalFileHash();               			
			}
		}
        Debug.Log("Save FileHash");
        SaveLocalFileHash();
    }

    /// <summary>
    /// Resolves basePath plus x and takes its directory to get the normalised base folder. For
    /// example, /data/ becomes /data/x, then /data, then /data/; a path of /data/../etc/a resolves
    /// to /etc/a and fails the prefix test.
    /// </summary>
    private static bool IsInsideDataPath(string basePath, string path)
    {
        try
        {
            string root = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath((basePath ?? string.Empty) + "x"));
            if (root == null)
                return false;
            // The trailing separator makes the prefix test match on a folder boundary, so /data/
            // does not accept /data2/file.
            if (!root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()))
                root += System.IO.Path.DirectorySeparatorChar;
            string full = System.IO.Path.GetFullPath(path);
            return full.StartsWith(root, System.StringComparison.Ordinal);
        }
        catch (System.Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the highest chapter value in level, or 0 when the table is empty.
    /// </summary>
    public static int GetMaxChapters()
    {
        int max = 0;
        int count = level.Count;
        for (int i = 0; i < count; i++)
        {
            if (level[i].chapter > max)
            {
                max = level[i].chapter;
            }
        }
        return max;
    }

    /// <summary>
    /// Returns the levels matching both chapter and difficulty, in table order, as an untyped
    /// ArrayList whose items must be cast to config_level.
    /// </summary>
    public static System.Collections.ArrayList GetDifGatesList(int chapter, int difficulty)
    {
        System.Collections.ArrayList list = new System.Collections.ArrayList();
        int count = level.Count;
        for (int i = 0; i < count; i++)
        {
            if (level[i].chapter == chapter && level[i].difficulty == difficulty)
            {
                list.Add(level[i]);
            }
        }
        return list;

    }

    /// <summary>
    /// Collects the ids of levels whose open field is non-zero, in table order.
    /// </summary>
    public static List<int> UnionLandIDList()
    {
        List<int> ids = new List<int>();
        int count = level.Count;
        for (int i = 0; i < count; i++)
        {
            if (level[i].open != 0)
            {
                ids.Add(level[i].id);
            }
        }
        return ids;
    }
    /// <summary>
    /// Takes the first comma field of each |-separated entry; for example, 5,2|7,1 gives [5, 7]. A
    /// non-numeric field makes int.Parse throw.
    /// </summary>
    public static List<int> RelicsEnemiesID(config_wk f)
    {
        List<int> enemysId = new List<int>();
        string enemys = f.enemys;
        foreach (string st in enemys.Split('|'))
        {
            string[] str_item = st.Split(',');
            enemysId.Add(int.Parse(str_item[0]));
        }
        return enemysId;
    }

    /// <summary>
    /// Integer division groups ids in runs of 20: ids 1 to 20 give 1, 21 to 40 give 2, and 41 gives
    /// 3.
    /// </summary>
    public static int GetChapter(int id)
    {
        return (id - 1) / 20 + 1;
    }

    public static int AllCardNum()
    {
        return card.Count;
    }

    //更新前更新检查

    public static Dictionary<string, UpdateFileInfo> filehash_local;

    static ServerFileList localFileInfos;
} 

/// <summary>
/// One file entry of crc.txt: name is a path relative to both data folders, crc is compared to
/// detect changes, and size is added to NeedUpdateFileSize.
/// </summary>
public class UpdateFileInfo
{
    public string name;
    public long crc;
    public int size;
}
/// <summary>
/// Shape of crc.txt both on the server and on disk.
/// </summary>
public class ServerFileList
{
    public UpdateFileInfo[] filehash;
}

/// <summary>
/// 用户客户端设置
/// </summary>
public class UserSetting
{
    public string user_name;
    public string user_psw;
    public string server_name;
    public bool sound = true;
    public bool music = true;
    public bool new_hand_system = false;
	public bool new_auto_system = true;

    public enum GraphicQuality
    {
        Low,
        Mid,
        High
    }

    public GraphicQuality quality;
    public Langulage langulage;
    public int last_show_day;
    public bool hide_update_log_today;
    public string visitor_name;

    /// <summary>
    /// Starting with language none makes text() use simplified_chinese until a language is chosen.
    /// </summary>
    public UserSetting()
    {
        //初始化默认值
        sound = true;
        music = true;
        quality = GraphicQuality.Mid;
        langulage = Langulage.none;
    }

    /// <summary>
    /// The quality level changes only when forceQuality is true, while the volume is applied on
    /// every call.
    /// </summary>
    public void ApplySetting(bool forceQuality)
    {
        //应用设置
        if (forceQuality)
        {
            switch (quality)
            {
                case GraphicQuality.Low:
                    QualitySettings.SetQualityLevel(0, true);
                    break;
                case GraphicQuality.Mid:
                    QualitySettings.SetQualityLevel(2, true);
                    break;
                case GraphicQuality.High:
                    QualitySettings.SetQualityLevel(5, true);
                    break;
                default:
                    break;
            }
        }
        // Sound is muted when either sound or music is off, and plays at full volume only when
        // both are on.
        if (!sound || !music)
        {
            AudioListener.volume = 0;
        }
        else
        {
            AudioListener.volume = 1;
        }
    }
    public enum Langulage
    {
        /// <summary>
        /// Setting none to -1 keeps the real languages at 0, 1 and 2, the values UpdateNotice sends
        /// as type.
        /// </summary>
        none=-1,
        simplified_chinese,
        traditional_chinese,
        english,
    }
}
