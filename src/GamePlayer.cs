/*
 * Holds the local player's networked state and keeps it in step with the server. The state covers
 * profile values, item-backed counts, per-level and per-activity arrays, daily counters and links
 * to owned subobjects such as the package, shops and mailbox. OnSerialize loads and saves all of
 * it against a document node, turning object references into link IDs through the owning
 * Serialize. ProcessNetMessage casts each incoming message type to MsgType and handles it in one
 * of three ways: it overwrites state fields from the body, forwards the message by method name
 * through SendMessage, or hands it to the current map or UI instance. Static helpers build
 * color-tagged tooltip text from DataSet item and equipment rows. The card_pic lookups turn the
 * four stored achievement levels and counts into stat bonuses, names, icons and progress values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GamePlayer : NetObject {
	/// <summary>
	/// Members take implicit sequential values from 0, and ProcessNetMessage casts msg.Type
	/// straight to this enum. Inserting, removing or reordering a member shifts the number of every
	/// later member, so the order must stay matched with the numbers the server sends and expects.
	/// </summary>
	public enum MsgType {
		eMI_s2c_SyncObject = 0,
		eMT_s2c_CreateObject,
		eMT_s2c_DestroyObject,

		eMT_c2s_GroupCard,
		eMT_s2c_GroupCardAck,

		eMT_c2s_UpgradeCard,
		eMT_s2c_UpgradeCardAck,

		eMT_c2s_AdvanceCard,
		eMT_s2c_AdvanceCardAck,

		eMT_c2s_AddStar,
		eMT_s2c_AddStarAck,

		eMT_c2s_EquipCard,
		eMT_s2c_EquipCardAck,

		eMT_c2s_AddSkillLevel,
		eMT_s2c_AddSkillLevelAck,

		eMT_c2s_SellItem,
		eMT_s2c_SellItemAck,

		eMT_c2s_UseItem,
		eMT_s2c_UseItemAck,

		eMT_c2s_CompoundEquip,
		eMT_s2c_CompoundEquipAck,

		eMT_s2c_SyncMoney,
		eMT_s2c_SyncExpLevel,
		eMT_s2c_SyncPower,
		eMT_s2c_SyncGroup,

		eMT_s2c_SyncScore,

		eMT_c2s_CompoundCard,
		eMT_s2c_CompoundCardAck,


		eMT_c2s_GetTaskList,		// 获取任务状态
		eMT_s2c_GetTaskListAck,

		eMT_c2s_GetTaskReward,	 	// 获取任务奖励
		eMT_s2c_GetTaskRewardAck,

		eMT_c2s_Chouka,			// 抽卡
		eMT_s2c_ChoukaAck,
		eMT_s2c_SyncChouka,

		eMT_c2s_BuyPower,		// 购买体力
		eMT_s2c_BuyPowerAck,

		eMT_c2s_BuyGold,		// 购买金币
		eMT_s2c_BuyGoldAck,
		eMT_s2c_SyncBuyCount,

		eMT_c2s_GetDefReward,	// 获取防线奖励
		eMT_s2c_GetDefRewardAck,
		eMT_s2c_SyncDefense,


		eMT_s2c_SyncCamp,


		eMT_c2s_EnterActivityLevel,
		eMT_s2c_EnterActivityLevelAck,			// 进入活动关卡


		eMT_c2s_GetVipReward,
		eMT_s2c_GetVipRewardAck,

		eMT_s2c_SyncVip,

		eMT_c2s_CheckNewInfo,
		eMT_s2c_CheckNewInfoAck,

		eMT_c2s_NotifyGuideEnd,			// 通知引导结束
		eMT_s2c_NotifyGuideEndAck,

		eMT_c2s_BuyLevelTicket,				// 购买关卡票根
		eMT_s2c_BuyLevelTicketAck,

		eMT_c2s_BuyActivityTicket,			// 购买活动票根
		eMT_s2c_BuyActivityTicketAck,

		eMT_s2c_SyncActivity,

		eMT_c2s_PassLevel,			// 挑战关卡
		eMT_s2c_PassLevelAck,		// 挑战关卡回复

		eMT_c2s_PassActivityLevel,			// 挑战活动关卡
		eMT_s2c_PassActivityLevelAck,			// 挑战活动关卡回复

		eMT_s2c_SyncFunction,			// 同步功能开启、关闭

		eMT_c2s_SuperEvolution,		// 超进化
		eMT_s2c_SuperEvolutionAck,

		eMT_c2s_RequestNewKey,
		eMT_s2c_RequestNewKeyAck,

		eMT_c2s_InviteFriend,		// 添加好友
		eMT_s2c_InviteFriendAck,

		eMT_c2s_ShareZone,			// 分享到空间
		eMT_s2c_ShareZoneAck,

		eMT_s2c_NotifyLoginSomewhereElse,		// 通知在别的地方登陆

		eMT_c2s_ResetSkillPoint,
		eMT_s2c_ResetSkillPointAck,


		eMT_s2c_SyncWKLevelState,		// 通知无尽关状态

		eMT_c2s_PassMirrorLevel,		// 胜利无尽关// 扫荡
		eMT_s2c_PassMirrorLevelAck,			// 奖励

		eMT_c2s_BreakEquip,		// 分解装备
		eMT_s2c_BreakEquipAck,	// 分解装备信息回复

		eMT_c2s_ResetWK,				//重置军团关卡

		eMT_s2c_ResetWKAck,	//重置军团关卡恢复

		eMT_c2s_SweepWK,			// 扫荡组卡关
		eMT_s2c_SweepWKAck,		// 扫荡组卡关信息

		eMT_c2s_GetSelfChouJiangLogs,			// 获取自己和全服的抽奖记录
		eMT_s2c_GetSelfChouJiangLogsAck,

		eMT_s2c_SyncChouJiang,			// 抽奖时间、次数限制
		eMT_s2c_SyncWorldTalk,			// 聊天计数

		eMT_s2c_SyncPayItemCount,		// 充值计数


		eMT_c2s_BuyYaoShiWk,			// 幻魔装备关卡购买药水
		eMT_s2c_BuyYaoShiWkAck,
		
		eMT_s2c_card_picAck,		// 不同的 官衔评价
		
		
		
		eMT_c2s_CheckActivityLevel,			// 查询活动关卡状态
		eMT_s2c_CheckActivityLevelAck,
		
		eMT_c2s_SettingLanguage,     //设置语言
		eMT_s2c_SettingLanguageAck,  //设置语言返回
		
		eMt_s2c_OnPassActivityKeJi,      //扫荡返回
		eMt_s2c_IsSweep,       //是否开启扫荡
		
		eMT_s2c_SweepMirrorLevelAck,       //  无尽关扫荡
		eMT_c2s_SweepKeJi,
	}

	/// <summary>
	/// Aliases three MsgType members so they carry exactly the same numeric values under shorter
	/// names.
	/// </summary>
	public enum MessageID
	{
		c2s_BuyActivityTicket = MsgType.eMT_c2s_BuyActivityTicket,
		c2s_SweepKeJi = MsgType.eMT_c2s_SweepKeJi,
		s2c_OnPassActivityKeJi = MsgType.eMt_s2c_OnPassActivityKeJi,
	}

	/// <summary>
	/// Members index open_states, and Count gives that array's length in the constructor, so new
	/// functions must go before Count.
	/// </summary>
	public enum Functions {
		Arena,
		Activity,
		Activity2,
		VFight,
		Plane,
		Union,
		RealTimeArena,
		WorldBoss,
		SuperEvolution,
		Book,
		Relics,
		PayFirst,
		SignUp,
		Yanjiusuo,
		Card,
		Driver,
		FirstPay,
		Friend,
		Share,
		VipShop,
		Mirror,
		EquipFactory,
		Task,
		Count,
	}

	/// <summary>
	/// Item IDs are 1-based. The item-backed properties below read through Package.ItemNumber(id)
	/// but write Package.items[id - 1], so ITEM_GOLD_ID 1 writes slot 0 and ITEM_DIAMOND_ID 2
	/// writes slot 1.
	/// </summary>
	public const int ITEM_GOLD_ID = 1;
	public const int ITEM_DIAMOND_ID = 2;
	public const int ITEM_MEDAL_ID = 3;
	public const int ITEM_VB_ID = 4;
	public const int ITEM_UB_ID = 5;
	public const int ITEM_HOLIDAY_SCORE_ID = 6;
	public const int ITEM_PWOER_ID = 7;
	public const int ITEM_ID_INVITE = 8;
	public const int ITEM_ID_SKILL_POINT = 9;
	public const int ITEM_ID_PP = 10;
	public const int ITEM_ID_KN = 11;
    public const int ITEM_ID_YS = 13;
    /// <summary>
    /// Level and count pairs for the four card types 1 to 4 that GetAchieveLevel and GetAchieveNum
    /// switch over. They are filled from the card_pic message and persisted under keys equal to
    /// their names.
    /// </summary>
    public int liangChan_type_Lv;
    public int fanYong_type_Lv;
    public int zhuanYong_type_Lv;
    public int chuanQi_type_Lv;
    public int liangChanNum;
    public int fanYongNum;
    public int zhuanYongNum;
    public int chuanQiNum;
    public int need_send_update_task_state;
	// info
	public int accountId;
	public int guid;
	public string name;
	public bool autoAttackBoss;
	public bool autoAttackBossCostDimond;
	public int buyAreanFightNum;
    /// <summary>
    /// Sets the length of def_battle_reward at construction only. Changing this static later does
    /// not resize arrays that already exist.
    /// </summary>
    static public int MAX_DEF_LEVEL_COUNT = 15;
    static public int ACTIVITY_MAX_BATTLE_COUNT = 2;

	public int level;
	public int exp;
    /// <summary>
    /// Reads item 13 through ItemNumber and writes Package.items[12].
    /// </summary>
    public int YS {
        get {
            return Package.ItemNumber(ITEM_ID_YS);
        }
        set {
            Package.items [ITEM_ID_YS - 1] = value;
        }
    }
	public int kn {
		get {
			return Package.ItemNumber(ITEM_ID_KN); 
		}
		set {
			Package.items [ITEM_ID_PP]=value; 
		}
	}
	/// <summary>
	/// Reads item 10 through ItemNumber and writes Package.items[9].
	/// </summary>
	public int pp {
		get {
			return Package.ItemNumber(ITEM_ID_PP);
		}
		set {
            Package.items [ITEM_ID_PP - 1]=value; 
		}
	}
	public int vipLevel;
	public int vipExp;
	public bool getVipRewardToday;

    /// <summary>
    /// Every item-backed property dereferences Package, so it cannot be used before OnSerialize has
    /// linked the package.
    /// </summary>
    public int gold {
        get { return Package.ItemNumber (ITEM_GOLD_ID); }
        set { Package.items [ITEM_GOLD_ID - 1] = value; }
    }
	public int diamond {
		get { return Package.ItemNumber (ITEM_DIAMOND_ID); }
		set { Package.items [ITEM_DIAMOND_ID - 1] = value; }
	}

	public int skill_point {
		get { return Package.ItemNumber (ITEM_ID_SKILL_POINT); }
		set { Package.items [ITEM_ID_SKILL_POINT - 1] = value; }
	}

	public int power {
		get { return Package.ItemNumber (ITEM_PWOER_ID); }
		set { Package.items [ITEM_PWOER_ID - 1] = value; }
	}

	public int ub {
		get { return Package.ItemNumber (ITEM_UB_ID); }
		set { Package.items [ITEM_UB_ID - 1] = value; }
	}

	public int medal {
        get { return Package.ItemNumber (ITEM_MEDAL_ID); }
		set { Package.items [ITEM_MEDAL_ID - 1] = value; }
	}

	public int vb {
        get { return Package.ItemNumber (ITEM_VB_ID); }
		set { Package.items [ITEM_VB_ID - 1] = value; }
	}

	public int invite_friend_count {
		get { return Package.ItemNumber (ITEM_ID_INVITE); }
		set { Package.items [ITEM_ID_INVITE - 1] = value; }
	}

	/// <summary>
	/// Persisted under "my_key". On load it falls back to an empty string rather than keeping its
	/// old value.
	/// </summary>
	public string my_key;

	public GameScene Scene;
	/// <summary>
	/// Linked on load and added to network serialization by OnAddNetObject. The item-backed
	/// properties above depend on it.
	/// </summary>
	public GamePackage Package;
	public GameShop Shop0;
	public GameShop Shop1;
	public GameShop Shop2;
	public GameShop Shop3;
	public GameShop Shop4;
	public GameShop Shop5;
	public GameMailBox MailBox;
	public GameFriendMgr Friend;
	public GameMirrorSystem mirrorSystem;
	public GameAntiAddiction antiAddiction;


	/// <summary>
	/// wk_state is sized from DataSet.wk.Count, and SyncWKLevelState writes it at index level - 1.
	/// wk_count is not allocated here and is set only by a load.
	/// </summary>
	public int[] wk_state;
	public int[] wk_count;
	public int reset_count_today;

	/// <summary>
	/// Replaced as a whole array by SyncPayItemCount and persisted under "pay_item_count".
	/// </summary>
	public int[] pay_item_count;
	/// <summary>
	/// Records the level held before the first level change seen by SyncExpLevel while this is 0.
	/// This class never sets it back to 0.
	/// </summary>
	public int last_level;

	/// <summary>
	/// Walks levels in ID order and returns the 1-based ID of the first level of the given
	/// difficulty whose score is still 0, or -1 if there is none. For example, with score {3,0,0}
	/// and levels 2 and 3 at difficulty 1, it returns 2. DataSet.GetLevel must accept every ID from
	/// 1 to score.Length.
	/// </summary>
	public int GetNewLevelID(int difficulty)
	{
		for (int i = 0; i < score.Length; ++i)
		{
			if (DataSet.GetLevel(i+1).difficulty == difficulty && score[i] == 0)
			{
				return i + 1;
			}
		}
		return -1;
	}

	public GameArenaMember ArenaMember;
	/// <summary>
	/// Six slots of object IDs. A slot is 0 when it is empty or when its link did not resolve on
	/// load.
	/// </summary>
	public long[] Group;
	/// <summary>
	/// Arrays are sized from DataSet counts, so DataSet must be loaded before any player is
	/// created. level_reset_count, activity_battle_count, wk_count and pay_item_count are not
	/// allocated here, so a load must set them before SyncScore or SyncActivity index into them.
	/// </summary>
	public GamePlayer() {
		Group = new long[6];
		score = new int[DataSet.level.Count];
		count = new int[DataSet.level.Count];
		def_battle_reward = new bool[MAX_DEF_LEVEL_COUNT];
		guides = new bool[DataSet.guide.Count];
        Planes = new List<GamePlane>();
        activity_buy_count = new int[DataSet.activity.Count];
        activity_open_state = new bool[DataSet.activity.Count];
        open_states = new bool[(int)Functions.Count];
		wk_state = new int[DataSet.wk.Count];
	}
    /// <summary>
    /// level is 1-based into DataSet.commander, so level 1 reads commander[0] and level must be at
    /// least 1.
    /// </summary>
    public config_commander commander {
        get {
            return DataSet.commander [level - 1];
        }
    }

    /// <summary>
    /// score and count are indexed by level ID - 1. A score of 0 counts as not yet cleared in
    /// GetNewLevelID.
    /// </summary>
    public int[] score;
    public int[] count;
    public int[] level_reset_count;
	public string icon;

	public int onsale_choujiang_count_today;

	public int free_worldtalk_count;

	public int free_gold_chouka_count_today;
	/// <summary>
	/// These countdowns are reduced by UpdateChoukaTimer and never go below 0. SyncChouka
	/// overwrites them with server values.
	/// </summary>
	public double free_gold_chouka_timer;
	public double free_diamond_chouka_timer;
	public int _vip8_chouka_count;
	public int _gold_chouka_count;
	public int _diamond_chouka_count;



	/// <summary>
	/// Rebuilt from stored link IDs on each load. IsCardInPlane searches it.
	/// </summary>
	public List<GamePlane> Planes;
	public int search_plane_count;
	public int buy_power_count_today;
	public int buy_gold_count_today;
	public int def_id_today;
	/// <summary>
	/// Starts at MAX_DEF_LEVEL_COUNT entries, but a load or SyncDefense replaces it with whatever
	/// length the source supplies.
	/// </summary>
	public bool[] def_battle_reward;
	public bool[] guides;
	public int[] activity_buy_count;
	public int[] activity_battle_count;
    public bool[] activity_open_state;
	public bool[] open_states;
	public double free_skill_point_timer;

	public static GamePlayer LocalPlayer;

	public override int GetClassType()
	{
		return ClassType.GamePlayer;
	}

	/// <summary>
	/// Adds the package to the outgoing serialization, so the package travels with the player
	/// object.
	/// </summary>
	public override void OnAddNetObject(Serialize s)
	{
		s.AddObject(Package);
	}

	/// <summary>
	/// Calls the base cleanup first, then destroys the owned subobjects listed here.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();
		ObjectManager.DestroyGameObject(Package);
		ObjectManager.DestroyGameObject(Shop0);
		ObjectManager.DestroyGameObject(Shop1);
		ObjectManager.DestroyGameObject(Shop2);
		ObjectManager.DestroyGameObject(MailBox);
		ObjectManager.DestroyGameObject(mirrorSystem);
	}

	/// <summary>
	/// Load and save use the same key strings, so a key added to one branch must be added to the
	/// other. Some keys differ from field names: _vip8_chouka_count is stored as
	/// "vip8_chouka_count", mirrorSystem as "MirrorSystem" and antiAddiction as "AntiAddiction".
	/// </summary>
	public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
	{
		if (load)
		{
			Document.SNode d = node;

			accountId = d.get("accountId", accountId);
			guid = d.get("guid", guid);
			// name and icon fall back to an empty string. Most other scalars fall back to their
			// current value.
			name = d.get("name", string.Empty);
			level = d.get("level", level);
			exp = d.get("exp", exp);
			icon = d.get("icon", string.Empty);
            vipLevel = d.get("vipLevel", vipLevel);
			vipExp = d.get("vipExp", vipExp);
			getVipRewardToday = d.get("getVipRewardToday", getVipRewardToday);

			free_gold_chouka_count_today = d.get ("free_gold_chouka_count_today", free_gold_chouka_count_today);
			free_gold_chouka_timer = d.get ("free_gold_chouka_timer", free_gold_chouka_timer);
			free_diamond_chouka_timer = d.get ("free_diamond_chouka_timer", free_diamond_chouka_timer);
			_vip8_chouka_count = d.get ("vip8_chouka_count", _vip8_chouka_count);
			free_skill_point_timer = d.get ("free_skill_point_timer", free_skill_point_timer);
			_gold_chouka_count = d.get("gold_chouka_count", _gold_chouka_count);
			_diamond_chouka_count = d.get("diamond_chouka_count", _diamond_chouka_count);
			free_worldtalk_count = d.get("free_worldtalk_count", free_worldtalk_count);
			// link
			Package = (GamePackage)owner.ResolveLinkID(d.get("Package", 0L));
			Shop0 = (GameShop)owner.ResolveLinkID(d.get("Shop0", 0L));
			Shop1 = (GameShop)owner.ResolveLinkID(d.get("Shop1", 0L));
			Shop2 = (GameShop)owner.ResolveLinkID(d.get("Shop2", 0L));
			Shop3 = (GameShop)owner.ResolveLinkID(d.get("Shop3", 0L));
			Shop4 = (GameShop)owner.ResolveLinkID(d.get("Shop4", 0L));
			Shop5 = (GameShop)owner.ResolveLinkID(d.get("Shop5", 0L));
			MailBox = (GameMailBox)owner.ResolveLinkID(d.get("MailBox", 0L));
			ArenaMember = (GameArenaMember)owner.ResolveLinkID(d.get("ArenaMember", 0L));
			mirrorSystem = (GameMirrorSystem)owner.ResolveLinkID(d.get("MirrorSystem", 0L));
			antiAddiction= (GameAntiAddiction)owner.ResolveLinkID(d.get("AntiAddiction", 0L));
			pay_item_count = d.get("pay_item_count", pay_item_count);

			// Only as many slots as stored entries are written, and slots past that keep their
			// earlier values. More than six entries would run past Group's length and throw.
			long[] tmplist = node.get("groups", new long[0]);
			for (int i = 0; i < tmplist.Length; ++i)
			{
				var card = owner.ResolveLinkID(tmplist[i]);
				if (card != null)
				{
                    // Stores the object's own ID rather than the link ID. The save branch turns it
                    // back into a link through ObjectManager.Find and SaveLinkID.
                    Group [i] = card.GetID();
				}
				else
				{
                    Group [i] = 0;
				}
			}

			/// 通关信息
			score = node.get("score", score);
			count = node.get("count", count);
            level_reset_count = node.get("level_reset_count", level_reset_count);
            tmplist = node.get("planes", new long[0]);

            // Cleared before refilling so that a second load does not append duplicates. Each
            // stored ID is added in order.
            Planes.Clear();
            for (int i = 0; i < tmplist.Length; ++i)
            {
                Planes.Add((GamePlane)owner.ResolveLinkID(tmplist[i]));
            }

            search_plane_count = node.get("search_plane_count", search_plane_count);
			buy_power_count_today = node.get("buy_power_count_today", buy_power_count_today);
			buy_gold_count_today = node.get("buy_gold_count_today", buy_gold_count_today);
            def_id_today = node.get("def_id_today", def_id_today);
            def_battle_reward = node.get("def_battle_reward", def_battle_reward);
			guides = node.get("guides", guides);
            activity_buy_count = node.get("activity_buy_count", activity_buy_count);
			activity_battle_count = node.get("activity_battle_count", activity_battle_count);
            activity_open_state = node.get("activity_open_state", activity_open_state);
            open_states = node.get ("open_states", open_states);
			my_key = node.get ("my_key", string.Empty);

			wk_state = node.get ("wk_state", wk_state);
			wk_count = node.get ("wk_count", wk_count);
			reset_count_today = node.get ("reset_count_today", reset_count_today);
			autoAttackBoss = node.get ("autoAttackBoss", autoAttackBoss);
			autoAttackBossCostDimond = node.get ("autoAttackBossCostDimond", autoAttackBossCostDimond);
			buyAreanFightNum = node.get ("buyAreanFightNum", buyAreanFightNum);
            liangChan_type_Lv = node.get ("liangChan_type_Lv", liangChan_type_Lv);
            fanYong_type_Lv = node.get("fanYong_type_Lv", fanYong_type_Lv);
            zhuanYong_type_Lv = node.get("zhuanYong_type_Lv", zhuanYong_type_Lv);
            chuanQi_type_Lv = node.get("chuanQi_type_Lv", chuanQi_type_Lv);
            liangChanNum = node.get("liangChanNum", liangChanNum);
            fanYongNum = node.get("fanYongNum", fanYongNum);
            zhuanYongNum = node.get("zhuanYongNum", zhuanYongNum);
            chuanQiNum = node.get("chuanQiNum", chuanQiNum);
		}
		else
		{
			Document.SNode d = node;

			d.put("accountId", accountId);
			d.put("guid", guid);
			d.put("name", name);
			d.put("level", level);
			d.put("exp", exp);
			d.put("icon", icon);
			d.put("vipLevel", vipLevel);
			d.put("vipExp", vipExp);
			d.put("getVipRewardToday", getVipRewardToday);

			d.put ("free_gold_chouka_count_today", free_gold_chouka_count_today);
			d.put ("free_gold_chouka_timer", free_gold_chouka_timer);
			d.put ("free_diamond_chouka_timer", free_diamond_chouka_timer);
			d.put ("vip8_chouka_count", _vip8_chouka_count);
			d.put ("free_worldtalk_count", free_worldtalk_count);
			d.put ("free_skill_point_timer", free_skill_point_timer);
			d.put("gold_chouka_count", _gold_chouka_count);
			d.put("diamond_chouka_count", _diamond_chouka_count);
			d.put("Package", owner.SaveLinkID(Package));
			d.put("Shop0", owner.SaveLinkID(Shop0));
			d.put("Shop1", owner.SaveLinkID(Shop1));
			d.put("Shop2", owner.SaveLinkID(Shop2));
			d.put("Shop3", owner.SaveLinkID(Shop3));
			d.put("Shop4", owner.SaveLinkID(Shop4));
			d.put("Shop5", owner.SaveLinkID(Shop5));
			d.put("MailBox", owner.SaveLinkID(MailBox));
			d.put("ArenaMember", owner.SaveLinkID(ArenaMember));
			d.put("MirrorSystem", owner.SaveLinkID(mirrorSystem));
			d.put("AntiAddiction", owner.SaveLinkID(antiAddiction));
			d.put("pay_item_count", pay_item_count);

			// Converts each Group object ID back to a link ID so that the load branch can resolve
			// it through the same owner.
			long[] tmplist = new long[Group.Length];
			for (int i = 0; i < Group.Length; ++i)
			{
				tmplist[i] = owner.SaveLinkID(ObjectManager.Find<IObject>(Group[i]));
			}
			d.put("groups", tmplist);

			node.put("score", score);
			node.put("count", count);
			node.put("level_reset_count", level_reset_count);
            // Writes plane links in list order, and the load branch rebuilds Planes in that same
            // order.
            tmplist = new long[Planes.Count];
            for (int i = 0; i < tmplist.Length; ++i)
            {
                tmplist[i] = owner.SaveLinkID(Planes[i]);
            }
            node.put("planes", tmplist);
            node.put("search_plane_count", search_plane_count);
			node.put("buy_power_count_today", buy_power_count_today);
			node.put("buy_gold_count_today", buy_gold_count_today);
            node.put("def_id_today", def_id_today);
            node.put("def_battle_reward", def_battle_reward);
			node.put("guides", guides);
            node.put("activity_buy_count", activity_buy_count);
			node.put("activity_battle_count", activity_battle_count);
            node.put("activity_open_state", activity_open_state);
            node.put("open_states", open_states);
			node.put ("my_key", my_key);
			node.put("wk_state", wk_state);
			node.put("wk_count", wk_count);
			node.put("reset_count_today", reset_count_today);
			node.put ("autoAttackBoss", autoAttackBoss);
			node.put ("autoAttackBossCostDimond", autoAttackBossCostDimond);
			node.put ("buyAreanFightNum", buyAreanFightNum);
            node.put("liangChan_type_Lv", liangChan_type_Lv);
            node.put("fanYong_type_Lv", fanYong_type_Lv);
            node.put("zhuanYong_type_Lv", zhuanYong_type_Lv);
            node.put("chuanQi_type_Lv", chuanQi_type_Lv);
            node.put("liangChanNum", liangChanNum);
            node.put("fanYongNum", fanYongNum);
            node.put("zhuanYongNum", zhuanYongNum);
            node.put("chuanQiNum", chuanQiNum);
		}
	}
	
	/// <summary>
	/// GetMaxPower, GetMaxCard, GetLevelUpExp and GetMaxYS all read the commander row at level - 1,
	/// with the same range rule as the commander property.
	/// </summary>
	public int GetMaxPower() {
        return DataSet.commander [level - 1].maxPower;
	}

	public int GetMaxCard() {
        return DataSet.commander [level - 1].maxCard;
	}

	public int GetLevelUpExp() {
        return DataSet.commander [level - 1].exp;
	}

	public int GetMaxYS() {
        return DataSet.commander [level - 1].maxYs;
	}

	/// <summary>
	/// Runs base handling first. Types not listed here fall through with nothing done. Cases that
	/// use SendMessage name their target method as a string, so renaming a handler must be matched
	/// in the case that calls it.
	/// </summary>
	public override void ProcessNetMessage(Msg msg)
	{
		base.ProcessNetMessage(msg);
		switch ((MsgType)msg.Type)
		{
		case MsgType.eMI_s2c_SyncObject:
		{
			// The serializer is not kept after parsing, so only the effects of fromJSONString
			// itself remain.
			Msg_s2c_SyncObject m = msg.BodyToObject<Msg_s2c_SyncObject>();
			var serialize = new SyncSerialize();
			serialize.fromJSONString(m.data);
			break;
		}
		case MsgType.eMT_s2c_CreateObject:
		{
			var m = msg.BodyToObject<Msg_s2c_CreateObject>();
			NetSerialize serialize = new NetSerialize();
			serialize.fromJSONString(m.data);

			break;
		}
		case MsgType.eMT_s2c_DestroyObject:
		{
			// Looks up the object by ID and hands whatever is found to DestroyGameObject.
			var m = msg.BodyToObject<Msg_s2c_DestroyObject>();
			var tmp = ObjectManager.Find<IObject>(m.id);
			ObjectManager.DestroyGameObject(tmp);
			break;
		}
		case MsgType.eMT_s2c_SyncMoney:
			break;
		case MsgType.eMT_s2c_SyncPower:
			var powerSync = msg.BodyToObject<Msg_s2c_SyncPower>();
			// The power setter writes into Package.items at slot ITEM_PWOER_ID - 1.
			power = powerSync.power;
			break;
		case MsgType.eMT_s2c_SyncExpLevel:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncExpLevel>();
			exp = m.exp;
			// For example, at level 5 with last_level 0, a sync to level 6 sets last_level to 5. A
			// later sync to 7 leaves it at 5 because it is no longer 0.
			if (level != m.level && last_level == 0)
			{
				last_level = level;
			}
			level = m.level;
			break;
		}
		case MsgType.eMT_s2c_SyncScore:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncScore>();
			// levelId is 1-based, so levelId 1 writes index 0 of score, count and
			// level_reset_count.
			score[m.levelId - 1] = m.score;
			count[m.levelId - 1] = m.count;
			level_reset_count[m.levelId - 1] = m.reset;
			break;
		}

		case MsgType.eMT_s2c_SyncGroup:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncGroup>();
			// Copies only groupMembers.Length entries, so a shorter array leaves the rest of Group
			// unchanged and an array longer than six throws.
			for (int i = 0; i < m.groupMembers.Length; ++i)
			{
                Group [i] = m.groupMembers [i];
			}
			break;
		}

		case MsgType.eMT_s2c_SyncChouJiang:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncChouJiang>();
			onsale_choujiang_count_today = m.onsale_choujiang_count_today;
			break;
		}
            
		case MsgType.eMT_s2c_SyncWorldTalk:
		{
			UnityEngine.Debug.Log("聊天同步返回");
			var m = msg.BodyToObject<Msg_s2c_SyncWorldTalk>();
			free_worldtalk_count = m.free_worldtalk_count;
			break;
		}


		case MsgType.eMT_s2c_SyncChouka:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncChouka>();
			free_gold_chouka_count_today = m.free_gold_chouka_count_today;
			free_gold_chouka_timer = m.free_gold_chouka_timer;
			free_diamond_chouka_timer = m.free_diamond_chouka_timer;
			_gold_chouka_count = m.gold_chouka_count;
			_diamond_chouka_count = m.diamond_chouka_count;
			_vip8_chouka_count = m.vip8_chouka_count;
			break;
		}

		case MsgType.eMT_s2c_SyncBuyCount:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncBuyCount>();
			buy_gold_count_today = m.buy_gold_count_today;
			buy_power_count_today = m.buy_power_count_today;
			break;
		}
		case MsgType.eMT_s2c_GroupCardAck:
			SendMessage("OnGroupSetAck", msg);
			break;
		case MsgType.eMT_s2c_AddSkillLevelAck:
			SendMessage("OnUpSkillAck", msg);
			break;
		case MsgType.eMT_s2c_EquipCardAck:
			SendMessage("OnEquipAck", msg);
			break;
		case MsgType.eMT_s2c_AdvanceCardAck:
			SendMessage("OnEvolveAck", msg);
			break;
		case MsgType.eMT_s2c_UpgradeCardAck:
			SendMessage("OnUpLevelAck", msg);
			break;
		case MsgType.eMT_s2c_AddStarAck:
			SendMessage("OnAddStarAck", msg);
			break;
		case MsgType.eMT_s2c_UseItemAck:
			SendMessage("OnUseItemAck", msg);
			break;
		case MsgType.eMT_s2c_SellItemAck:
			SendMessage("OnSellItemAck", msg);
			break;
		case MsgType.eMT_s2c_CompoundCardAck:
			SendMessage("OnCompoundCardAck", msg);
			break;
		case MsgType.eMT_s2c_CheckNewInfoAck:
			SendMessage("OnCheckNewInfoAck", msg);
			break;
		case MsgType.eMT_s2c_GetTaskListAck:
			SendMessage("OnTaskListAck", msg);
			break;
		case MsgType.eMT_s2c_GetTaskRewardAck:
			SendMessage("OnGetTaskRewardAck", msg);
			break;
		case MsgType.eMT_s2c_GetSelfChouJiangLogsAck:
			SendMessage("GetSelfChouJiangLogsAck", msg);
			break;
		case MsgType.eMT_s2c_ChoukaAck:
			SendMessage("OnGetCardAck", msg);
			break;
		case MsgType.eMT_s2c_BuyGoldAck:
			SendMessage("OnBuyGoldAck", msg);
			break;
		case MsgType.eMT_s2c_BuyPowerAck:
			SendMessage("OnBuyPowerAck", msg);
			break;
		case MsgType.eMT_s2c_SyncDefense:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncDefense>();
			// The server's def_battle_count is stored in def_id_today, the field also persisted
			// under "def_id_today".
			def_id_today = m.def_battle_count;
			def_battle_reward = m.def_battle_reward;
			break;
		}
		case MsgType.eMT_s2c_SyncActivity:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncActivity>();
			// activity_id is 1-based into the three per-activity arrays.
			activity_battle_count[m.activity_id - 1] = m.count;
            activity_buy_count[m.activity_id - 1] = m.buy_count;
            activity_open_state[m.activity_id - 1] = m.open_state;
			break;
		}
		case MsgType.eMT_s2c_GetDefRewardAck:
		{
			SendMessage("OnGetDefRewardAck", msg);
			break;
		}
		case MsgType.eMT_s2c_card_picAck:
			{
				var m = msg.BodyToObject<Msg_s2c_SyncCardPicData>();
				liangChan_type_Lv = m.liangChan_type_Lv;
				fanYong_type_Lv = m.fanYong_type_Lv;
				zhuanYong_type_Lv = m.zhuanYong_type_Lv;
				chuanQi_type_Lv = m.chuanQi_type_Lv;
				liangChanNum = m.liangChanNum;
				fanYongNum = m.fanYongNum;
				zhuanYongNum = m.zhuanYongNum;
				chuanQiNum = m.chuanQiNum;
				break;
			}
		case MsgType.eMT_s2c_EnterActivityLevelAck:
		{
			SendMessage("OnEnterActivityLevelAck", msg);
			break;
		}

		case MsgType.eMT_s2c_SyncVip:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncVip>();
			vipLevel = m.vipLevel;
			vipExp = m.vipExp;
			break;
		}
		case MsgType.eMT_s2c_NotifyGuideEndAck:
		{
			// Marks the guide as finished before forwarding, and passes the parsed body rather
			// than the raw msg.
			var m = msg.BodyToObject<Msg_sync_Guide>();
			guides[m.guide_id - 1] = true;
			SendMessage("OnNotifyGuideEnd", m);
			break;
		}
		case MsgType.eMT_s2c_GetVipRewardAck:
		{
			SendMessage("OnGetVipRewardAck", msg);
			break;
		}

		case MsgType.eMT_s2c_CompoundEquipAck:
		{
			SendMessage("OnCompoundEquipAck", msg);
			break;
		}

		case MsgType.eMT_s2c_BuyLevelTicketAck:
		{
			var m = msg.BodyToObject<Msg_s2c_BuyLevelTicketAck>();
			// Like the guide case, this forwards the parsed body rather than the raw message.
			SendMessage("OnBuyLevelTicketAck", m);
			break;
		}

		case MsgType.eMT_s2c_BuyActivityTicketAck:
		{
			UnityEngine.Debug.Log ("eMT_s2c_BuyActivityTicketAck");
			var m = msg.BodyToObject<Msg_s2c_BuyActivityTicketAck>();
			// The buy count is updated only when error is null or empty. The handler is called
			// either way with the parsed body.
			if (string.IsNullOrEmpty(m.error))
			{
				activity_buy_count[m.activity_id - 1] = m.buy_count;
			}
			SendMessage("OnBuyActivityTicketAck", m);
			break;
		}

		case MsgType.eMT_s2c_PassLevelAck:
		{
			// The result is delivered only when the current map is a GameMapFB. Under any other
			// map the as-cast yields null and the message is dropped.
			GameMapFB map = (GameMap.Instance as GameMapFB);
			if (map != null)
			{
				map.OnBattleResultAck(msg);
			}

			break;
		}

		case MsgType.eMT_s2c_PassActivityLevelAck:
		{
			// Same pattern for activity maps. Delivery needs GameMap.Instance to be a
			// GameMapActivity.
			GameMapActivity map = (GameMap.Instance as GameMapActivity);
			if (map != null)
			{
				map.OnBattleResult(msg);
			}
			break;
		}

		case MsgType.eMT_s2c_SyncFunction:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncFunction>();
			open_states = m.open_states;
			break;
		}


		case MsgType.eMT_s2c_SuperEvolutionAck:
		{
			SendMessage("OnSuperEvolutionAck", msg);
			break;
		}
		case MsgType.eMT_s2c_InviteFriendAck:
		{
			SendMessage("OnInviteFriendAck", msg);
			break;
		}

		case MsgType.eMT_s2c_ShareZoneAck:
		{
			SendMessage("OnShareZoneAck", msg);
			break;
		}

		case MsgType.eMT_s2c_RequestNewKeyAck:
		{
			SendMessage("OnRequestNewKeyAck", msg);
			break;
		}
		case MsgType.eMT_s2c_NotifyLoginSomewhereElse:
		{
			// Shows a one-button dialog. Pressing it runs OnOK, which logs out through SDK.
			UIDialog.Open(DataSet.text("client_gameplayer_0"), new string[]{ DataSet.text("client_engine_ok") }, OnOK);
			break;
		}
		case MsgType.eMT_s2c_ResetSkillPointAck:
		{
			SendMessage("OnResetSkillpointAck", msg);
			break;
		}
		case MsgType.eMT_s2c_SyncWKLevelState:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncWKLevelState>();
			// level is 1-based into wk_state.
			wk_state[m.level - 1] = m.state;
			break;
		}

		case MsgType.eMT_s2c_PassMirrorLevelAck:
		{
			UnityEngine.Debug.Log ("eMT_s2c_PassMirrorLevelAck");
			// Delivered only when the current map is a GameMapMirrorLevel.
			GameMapMirrorLevel map = GameMap.Instance as GameMapMirrorLevel;
			if (map != null)
			{
				map.OnGetRewardAck(msg);
			}
			break;
		}

		case MsgType.eMT_s2c_BreakEquipAck:
		{
			SendMessage("OnBrokenEquipsAck", msg);
			break;
		}

		case MsgType.eMT_s2c_SweepWKAck:
		{
			SendMessage("OnSweepWKAck", msg);
			break;
		}

		case MsgType.eMT_s2c_ResetWKAck:
		{
			SendMessage("OnResetWKAck", msg);
			break;
		}

		case MsgType.eMT_s2c_SyncPayItemCount:
		{
			var m = msg.BodyToObject<Msg_s2c_SyncPayItemCount>();
			pay_item_count = m.count;
			break;
		}

		case MsgType.eMT_s2c_BuyYaoShiWkAck:
		{
			SendMessage("OnBuyYaoShiWKAck", msg);
			break;
		}
		case MsgType.eMT_s2c_SettingLanguageAck:
		{
			SendMessage("OnSettingLanguageAck", msg);
			break;
		}
		case MsgType.eMT_s2c_CheckActivityLevelAck:
		{
			SendMessage("OnGetActStateAck", msg);
			break;
		}
		case MsgType.eMt_s2c_OnPassActivityKeJi:
		{
			// Requires UICarbon.Instance to exist. The difficulty panel's counters are refreshed
			// only while its GameObject is active.
			UICarbon.Instance.SaoDang(msg);
			if(UICarbon.Instance.popdifpanel.gameObject.activeSelf)
			{
				UICarbon.Instance.popdifpanel.UpSaoDangJuan();
				UICarbon.Instance.popdifpanel.Uptimeslimit();
			}
			break;
		}
		case MsgType.eMt_s2c_IsSweep:
		{
			// The body is parsed and applied only when the panel is active, otherwise the message
			// is ignored.
			if(UICarbon.Instance.popdifpanel.gameObject.activeSelf)
			{
				var m =msg.BodyToObject<Msy_s2c_Issweep>();
				UICarbon.Instance.popdifpanel.InitSaoDangBtn(m.isSweep);
			}
			break;
		}
		case MsgType.eMT_s2c_SweepMirrorLevelAck:
		{
            // Hides the waiting UI first whatever the outcome. A non-null items array is treated
            // as success: any open group panel is closed, the mirror panel refreshes when present,
            // and the gain panel opens with the items. Otherwise m.error is used as a text key for
            // the dialog.
            Engine.HideWaitingUI();
            var m = msg.BodyToObject<Msg_s2c_PassMirrorLevelAck>();
            if (m.items != null)
            {
                if (PopSetGroupPanel.Instance != null)
                {
                    PopSetGroupPanel.Close();
                }
                if (UISuperMirrorPanel.Instance != null)
                {
                    UISuperMirrorPanel.Instance.UpSaoDangJuan();
                } 
                PopQuickBattleGainPanel.Open().QuickBattleResultInfo(m.items, null);
            }
            else
            {
               UIDialog.Open(DataSet.text(m.error));  
            }

			break;
		}
		}
	}

	void OnOK(string btnName)
	{
		SDK.Logout();
	}

	/// <summary>
	/// Each call subtracts RealTime.deltaTime from both timers on its own and clamps each at 0. For
	/// example, 0.01 remaining with a delta of 0.016 becomes 0 rather than -0.006.
	/// </summary>
	public void UpdateChoukaTimer() {
		free_gold_chouka_timer -= RealTime.deltaTime;
		if (free_gold_chouka_timer < 0) {
			free_gold_chouka_timer = 0;
		}
		free_diamond_chouka_timer -= RealTime.deltaTime;
		if (free_diamond_chouka_timer < 0) {
			free_diamond_chouka_timer = 0;
		}
	}

	/// <summary>
	/// Returns true if any plane other than exceptPlane lists the card's ID in its cards array.
	/// Planes are compared by reference, so a null exceptPlane skips none of them.
	/// </summary>
	public bool IsCardInPlane(GameCard card, GamePlane exceptPlane)
	{
		foreach (GamePlane p in Planes)
		{
			if (exceptPlane == p)
			{
				continue;
			}
			
			for (int i = 0; i < p.cards.Length; ++i)
			{
				if (p.cards[i] == card.GetID())
				{
					return true;
				}
			}
		}
		
		return false;
	}

	/// <summary>
	/// Builds multi-line text with bracketed hex color tags: name in the quality color, then type
	/// and description, then use and sell notes. Item types 1 and 5 read the equipment row from
	/// arg1, but only type 1 adds its level and star lines. Both types then list nonzero stats and,
	/// for a suit, its member items and the suit bonus.
	/// </summary>
	public static string GetItemDetailInfo(int itemId, GameCard card)
	{
		config_item item = DataSet.GetItem(itemId);
		string info = "[" + Util.quality_color_string(item.quality) + "]" + item.name;
		info += "\n[ffffff]" + item.type_string;
		info += "\n[ffffff]" + item.description;
		if (item.canUse != 0)
		{
			info += "\n" + DataSet.text("client_gameplayer_item_0");
		}
		if (item.canSell == 0)
		{
			info += "\n" + DataSet.text("client_gameplayer_item_1");
		}
		if (item.type == 1 || item.type == 5)
		{
			config_equip equip = DataSet.GetEquip(item.arg1);
			if (item.type == 1)
			{
				info += "\n\n" + DataSet.text("client_gameplayer_item_2") + equip.level + "\n";
				info += DataSet.text("client_gameplayer_item_3") + "[" + Util.quality_color_string(item.quality) + "]" + equip.star + "\n";
			}
			info = AppendEquipStats(info, equip, "\n[00ff00]");
			info += "\n";
			if (equip.suit_id != 0)
			{
				info += "\n[ffffff]" + DataSet.text("client_gameplayer_4");
				// equip_suits is indexed by suit_id directly, not suit_id - 1. suit.suit names the
				// equipment row that carries the suit bonus stats.
				equip_suit suit = DataSet.equip_suits[equip.suit_id];
				config_equip suitEquip = DataSet.GetEquip(suit.suit);
				for (int i = 0; i < suit.items.Count; ++i)
				{
					string color = "\n[ffffff]  ";
					// Each suit member is white when no card is given, green when the card has it
					// equipped and red otherwise.
					if (card != null)
					{
						color = card.HasEquiped(suit.items[i]) ? "\n[00ff00]  " : "\n[ff0000]  ";
					}
					info += color + DataSet.GetItem(suit.items[i]).name;
				}
				info += "\n\n" + DataSet.text("client_gameplayer_5");
				string prefix = "\n[ffffff]";
				if (card != null)
				{
					// Suit bonus lines are white with no card, green when the card has the full
					// suit and grey otherwise.
					prefix = card.FullSuit(equip.suit_id) ? "\n[00ff00]" : "\n[555555]";
				}
				info = AppendEquipStats(info, suitEquip, prefix);
			}
		}
		return info;
	}

	/// <summary>
	/// With a suitid of 0 the FullSuit call is skipped by short-circuiting, so card is dereferenced
	/// only for a nonzero suitid. Bonus stats are comma-prefixed to fit on one line.
	/// </summary>
	public static string SuitExtraData(GameCard card, int suitid)
	{
		string info = string.Empty;
		if (suitid != 0 && card.FullSuit(suitid))
		{
			equip_suit suit = DataSet.equip_suits[suitid];
			config_equip suitEquip = DataSet.GetEquip(suit.suit);
			info += DataSet.text("client_gameplayer_5");
			info = AppendEquipStats(info, suitEquip, ",[00ff00]");
		}
		else
		{
			info += DataSet.text("client_gameplayer_6");
		}
		return info;
	}

	/// <summary>
	/// Appends prefix, label and value for each nonzero stat in a fixed order and skips zero stats.
	/// For example, atkPlus 12 with every other stat 0 appends only prefix + attack label + "12".
	/// </summary>
	static string AppendEquipStats(string info, config_equip equip, string prefix)
	{
		if (equip.maxhpPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_maxhpPlus") + equip.maxhpPlus;
		if (equip.atkPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_atkPlus") + equip.atkPlus;
		if (equip.enPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_enPlus") + equip.enPlus;
		if (equip.hitPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_hitPlus") + equip.hitPlus;
		if (equip.evaPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_evaPlus") + equip.evaPlus;
		if (equip.criticalPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_criticalPlus") + equip.criticalPlus;
		if (equip.pdefPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_pdefPlus") + equip.pdefPlus;
		if (equip.mdefPlus != 0)
			info += prefix + DataSet.text("client_gameplayer_item_mdefPlus") + equip.mdefPlus;
		if (equip.movement != 0)
			info += prefix + DataSet.text("client_gameplayer_item_movement") + equip.movement;
		if (equip.hp_recover != 0)
			info += prefix + DataSet.text("client_gameplayer_item_hp_recover") + equip.hp_recover;
		if (equip.en_recover != 0)
			info += prefix + DataSet.text("client_gameplayer_item_en_recover") + equip.en_recover;
		if (equip.rage_recover != 0)
			info += prefix + DataSet.text("client_gameplayer_item_rage_recover") + equip.rage_recover;
		return info;
	}

	/// <summary>
	/// Counts how many more draws remain in the current cycle: a first run of firstCount, then
	/// repeating runs of nextCount. With first 10 and next 5, counts 3, 10, 12 and 15 give 7, 5, 3
	/// and 5. nextCount must be nonzero once the count reaches firstCount, because of the modulo.
	/// </summary>
	public int GetVip8ChoukaBideCount()
	{
		int firstCount = DataSet.world.chouka_vip8_first_get_count;
		int nextCount = DataSet.world.chouka_vip8_next_get_count;
		if (_vip8_chouka_count < firstCount)
		{
			return firstCount - _vip8_chouka_count;
		}
		return nextCount - (_vip8_chouka_count - firstCount) % nextCount;
	}

	// 图鉴称号: 1 量产, 2 泛用, 3 专用, 4 传奇
	bool IsAchieveType(int type)
	{
		// Accepts exactly 1 to 4, the only types GetAchieveLevel and GetAchieveNum map to fields.
		return type >= 1 && type <= 4;
	}

	/// <summary>
	/// Any other type returns 0, which the lookups below treat like level 0.
	/// </summary>
	int GetAchieveLevel(int type)
	{
		switch (type)
		{
		case 1: return liangChan_type_Lv;
		case 2: return fanYong_type_Lv;
		case 3: return zhuanYong_type_Lv;
		case 4: return chuanQi_type_Lv;
		}
		return 0;
	}

	/// <summary>
	/// Any other type returns 0.
	/// </summary>
	int GetAchieveNum(int type)
	{
		switch (type)
		{
		case 1: return liangChanNum;
		case 2: return fanYongNum;
		case 3: return zhuanYongNum;
		case 4: return chuanQiNum;
		}
		return 0;
	}

	/// <summary>
	/// Returns the first card_pic row whose type and chenghao_lv both match the player's current
	/// level for that type, or -1. At level 0 it matches only a row with chenghao_lv 0.
	/// </summary>
	int FindAchievePicIndex(int type)
	{
		if (!IsAchieveType(type))
		{
			return -1;
		}
		int lv = GetAchieveLevel(type);
		for (int i = 0; i < DataSet.card_pic.Count; ++i)
		{
			config_card_pic pic = DataSet.card_pic[i];
			if (pic.card_type == type && pic.chenghao_lv == lv)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Each GetTypeAdd method returns 0 when no row matches and otherwise that row's stat.
	/// </summary>
	public int GetTypeAddHp(int type)
	{
		int index = FindAchievePicIndex(type);
		return index < 0 ? 0 : DataSet.card_pic[index].hp_p;
	}

	public int GetTypeAddDef(int type)
	{
		int index = FindAchievePicIndex(type);
		return index < 0 ? 0 : DataSet.card_pic[index].defense_p;
	}

	public int GetTypeAddCrit(int type)
	{
		int index = FindAchievePicIndex(type);
		return index < 0 ? 0 : DataSet.card_pic[index].crit_p;
	}

	public int GetTypeAddAck(int type)
	{
		int index = FindAchievePicIndex(type);
		return index < 0 ? 0 : DataSet.card_pic[index].ack_p;
	}

	public int GetTypeAddEva(int type)
	{
		int index = FindAchievePicIndex(type);
		return index < 0 ? 0 : DataSet.card_pic[index].eva_p;
	}

	/// <summary>
	/// Each PlayerAchieveValue method sums one stat over all four types, and a type with no
	/// matching row adds 0.
	/// </summary>
	public int PlayerAchieveValueHp()
	{
		return GetTypeAddHp(1) + GetTypeAddHp(2) + GetTypeAddHp(3) + GetTypeAddHp(4);
	}

	public int PlayerAchieveValueAck()
	{
		return GetTypeAddAck(1) + GetTypeAddAck(2) + GetTypeAddAck(3) + GetTypeAddAck(4);
	}

	public int PlayerAchieveValueCrit()
	{
		return GetTypeAddCrit(1) + GetTypeAddCrit(2) + GetTypeAddCrit(3) + GetTypeAddCrit(4);
	}

	public int PlayerAchieveValueDef()
	{
		return GetTypeAddDef(1) + GetTypeAddDef(2) + GetTypeAddDef(3) + GetTypeAddDef(4);
	}

	public int PlayerAchieveValueEva()
	{
		return GetTypeAddEva(1) + GetTypeAddEva(2) + GetTypeAddEva(3) + GetTypeAddEva(4);
	}

	/// <summary>
	/// Joins label and value pairs with commas. The pdef and mdef entries both show defense_p.
	/// Returns an empty string when no row matches.
	/// </summary>
	public string GetTypeValue(int type)
	{
		int index = FindAchievePicIndex(type);
		if (index < 0)
		{
			UnityEngine.Debug.Log(string.Empty);
			return string.Empty;
		}
		config_card_pic pic = DataSet.card_pic[index];
		return DataSet.text("client_gameplayer_item_maxhpPlus") + pic.hp_p
			+ "," + DataSet.text("client_gameplayer_item_pdefPlus") + pic.defense_p
			+ "," + DataSet.text("client_gameplayer_item_mdefPlus") + pic.defense_p
			+ "," + DataSet.text("client_gameplayer_item_criticalPlus") + pic.crit_p
			+ "," + DataSet.text("client_gameplayer_item_atkPlus") + pic.ack_p
			+ "," + DataSet.text("client_gameplayer_item_evaPlus") + pic.eva_p;
	}

	public bool GetTypeIconGray(int type)
	{
		// Returns false only when the type is 1 to 4, its stored level is 0 and card_pic has at
		// least one row of that type. Every other case returns true.
		if (!IsAchieveType(type) || GetAchieveLevel(type) != 0)
		{
			return true;
		}
		for (int i = 0; i < DataSet.card_pic.Count; ++i)
		{
			if (DataSet.card_pic[i].card_type == type)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Takes the icon of the first row of that type, whatever its level. Returns an empty string
	/// when there is none.
	/// </summary>
	public string GetTypeIcon(int type)
	{
		for (int i = 0; i < DataSet.card_pic.Count; ++i)
		{
			config_card_pic pic = DataSet.card_pic[i];
			if (pic.card_type == type)
			{
				return pic.icon;
			}
		}
		UnityEngine.Debug.Log(string.Empty);
		return string.Empty;
	}

	public string GetTypeName(int type)
	{
		int index = FindAchievePicIndex(type);
		if (index < 0)
		{
			UnityEngine.Debug.Log(string.Empty);
			return string.Empty;
		}
		return DataSet.card_pic[index].name;
	}

	/// <summary>
	/// Once a row of the type exists at the current level, or any row of the type while the level
	/// is 0, returns the current count divided by GetNextLvRobotNum. For example, count 6 against
	/// 10 gives 0.6. A zero denominator gives a float infinity or NaN rather than an exception.
	/// </summary>
	public float GetTypeProgress(int type)
	{
		if (IsAchieveType(type))
		{
			int lv = GetAchieveLevel(type);
			for (int i = 0; i < DataSet.card_pic.Count; ++i)
			{
				config_card_pic pic = DataSet.card_pic[i];
				if (pic.card_type == type && (lv == 0 || pic.chenghao_lv == lv))
				{
					return GetAchieveNum(type) / (float)GetNextLvRobotNum(type, lv);
				}
			}
		}
		UnityEngine.Debug.Log(0f);
		return 0f;
	}

	/// <summary>
	/// When lv equals CardAchieve_max_Lv, the first iteration returns maxLv itself rather than a
	/// card count. Otherwise it returns card_num from the row of this type whose chenghao_lv is the
	/// stored level + 1. For example, level 2 with a type 1 level 3 row of card_num 20 gives 20. An
	/// empty card_pic or no such row gives 0.
	/// </summary>
	public int GetNextLvRobotNum(int type, int lv)
	{
		int maxLv = DataSet.world.CardAchieve_max_Lv;
		for (int i = 0; i < DataSet.card_pic.Count; ++i)
		{
			if (lv == maxLv)
			{
				return maxLv;
			}
			config_card_pic pic = DataSet.card_pic[i];
			if (IsAchieveType(type) && pic.card_type == type && lv < maxLv && pic.chenghao_lv == GetAchieveLevel(type) + 1)
			{
				return pic.card_num;
			}
		}
		return 0;
	}

	/// <summary>
	/// Same row check as GetTypeProgress, but formats "count/target", for example "6/10". At max
	/// level the target shown is maxLv.
	/// </summary>
	public string GetTypeProgressNum(int type)
	{
		if (IsAchieveType(type))
		{
			int lv = GetAchieveLevel(type);
			for (int i = 0; i < DataSet.card_pic.Count; ++i)
			{
				config_card_pic pic = DataSet.card_pic[i];
				if (pic.card_type == type && (lv == 0 || pic.chenghao_lv == lv))
				{
					string progress = GetAchieveNum(type) + "/" + GetNextLvRobotNum(type, lv);
					UnityEngine.Debug.Log(progress);
					return progress;
				}
			}
		}
		return string.Empty;
	}

    #region Message Define
    /// <summary>
    /// Nested message bodies. ProcessNetMessage reads incoming ones through
    /// msg.BodyToObject&lt;T&gt;().
    /// </summary>
    public  class Msg_s2c_SyncCardPicData
    {
        public int liangChan_type_Lv;
        public int fanYong_type_Lv;
        public int zhuanYong_type_Lv;
        public int chuanQi_type_Lv;
        public int liangChanNum;
        public int fanYongNum;
        public int zhuanYongNum;
        public int chuanQiNum;
    }
	public  class Msg_c2s_SweepKeJi
	{
		public int[] activity_level_id;
	}
	public  class Msg_c2s_CheckActivityLevel
	{
	}

	public  class Msg_s2c_CheckActivityLevelAck
	{
		public string error;
		public int[] openActivityLevelIds;
	}

	public class Msg_c2s_BreakEquip
	{
		public int[] equips;		// id
		public int[] numbers;	// 每个对应数量
	}

	public class Msg_s2c_BreakEquipAck
	{
		public string error;
	}

	public class Msg_s2c_ResetWKAck
	{
		public string error;
	}

	/// <summary>
	/// Reply to a sweep request, forwarded unparsed to OnSweepWKAck.
	/// </summary>
	public class Msg_s2c_SweepWKAck
	{
		public string error;
		public int sweep_now_level;
		public int[] item_ids;
		public int[] item_counts;
	}

	public class Msg_c2s_PassMirrorLevel
	{
		public bool win;
	}

	/// <summary>
	/// Also parsed for eMT_s2c_SweepMirrorLevelAck, where a null items array marks failure and
	/// error becomes the dialog text key.
	/// </summary>
	public class Msg_s2c_PassMirrorLevelAck
	{
		public string error;
		public int[] items;
	}

	public class Msg_s2c_ResetSkillPointAck
	{
		public string error;
		public double time_left;
	}

	public class Msg_s2c_RequestNewKeyAck
	{
		public string error;
		public string key;
	}

	public class Msg_c2s_SuperEvolution
	{
		public int se_id;
	}

	public class Msg_s2c_SuperEvolutionAck
	{
		public string error;
		public int card_id;
		public int card_star;
		public int item_id;
		public int item_num;
	}

	/// <summary>
	/// Replaces open_states as a whole array, indexed by Functions.
	/// </summary>
	public class Msg_s2c_SyncFunction
	{
		public bool[] open_states;
	}
	public class Msg_c2s_PassLevel
	{
		public int level_id;
		public bool result;
		public int star;
		public int[] kills;
	}
	public class Msg_s2c_PassLevelAck
	{
		public string error;
		public int level_id;
		public int star;
		public int player_exp;
		public int exp;
		public long[] cards;
		public int gold;
		public int[] items;	// 4个， 1经验药水 2小钥匙 3大钥匙 4金币加成 （没用）
	}

	public class Msg_c2s_PassActivityLevel
	{
		public int activity_level_id;
		public bool result;
		public int[] kills;
	}
	
	public class Msg_s2c_OnPassActivityKeJi
	{
		public int activity_level_id;
	}

	public class Msg_s2c_PassActivityLevelAck
	{
		public string error;
		public bool result;
		public int activity_level_id;
		public int exp;
		public int[] items;	// 4个， 1经验药水 2小钥匙 3大钥匙 4金币加成 （没用）
	}

	/// <summary>
	/// activity_id is 1-based. The three values land in activity_battle_count, activity_buy_count
	/// and activity_open_state.
	/// </summary>
	public class Msg_s2c_SyncActivity
	{
		public int activity_id;
		public int count;
        public int buy_count;
        public bool open_state;
	}

	public class Msg_c2s_BuyLevelTicket
	{
		public int level_id;
	}

	public class Msg_s2c_BuyLevelTicketAck
	{
		public string error;
		public int level_id;
	}

	public class Msg_c2s_BuyActivityTicket
	{
		public int activity_id;
	}

	/// <summary>
	/// An empty or null error is treated as success and updates activity_buy_count. The handler
	/// receives this object either way.
	/// </summary>
	public class Msg_s2c_BuyActivityTicketAck
	{
		public string error;
		public int activity_id;
		public int buy_count;
	}

	/// <summary>
	/// guide_id is 1-based into guides.
	/// </summary>
	public class Msg_sync_Guide
	{
		public int guide_id;
	}

	public class Msg_s2c_CheckNewInfoAck
	{
		public bool new_task;
		public bool new_login;
		public bool pay_first;
		public bool holiday;
		public bool holiday_free;
		public bool boss;
		public bool new_day_task;
		public bool choujiang;
		public bool topupcost;
		/// <summary>
		/// Starts as a five-element array whenever an instance is constructed.
		/// </summary>
		public int[] pay_reward = new int[5];
	}

	public class Msg_s2c_SyncVip
	{
		public int vipLevel;
		public int vipExp;
	}

	public class Msg_s2c_GetVipRewardAck
	{
		public string error;
	}

	public class Msg_c2s_EnterActivityLevel
	{
		public int activity_level_id;
		public long[] group;
	}

	public class Msg_s2c_EnterActivityLevelAck
	{
		public string error;
		public byte[] scene;
		public int activity_id;
		public int count;
	}

	public class Msg_s2c_SyncCamp
	{
		public int camp;
	}

	/// <summary>
	/// data is a JSON string that a SyncSerialize parses.
	/// </summary>
	public class Msg_s2c_SyncObject
	{
		public string data;
	}

	/// <summary>
	/// data is a JSON string that a NetSerialize parses.
	/// </summary>
	public class Msg_s2c_CreateObject
	{
		public string data;
	}

	/// <summary>
	/// Object ID looked up through ObjectManager.Find before destruction.
	/// </summary>
	public class Msg_s2c_DestroyObject
	{
		public long id;
	}

	public class Msg_c2s_GroupCard
	{
		public long[] group;
	}

	public class Msg_s2c_GroupCardAck
	{
		public int result;
	}

	public class Msg_c2s_Equip
	{
		public long card;
		public int slot;
		public int item;
	}

	public class Msg_s2c_EquipAck
	{
		public string result;

	}

	public class Msg_c2s_CompoundEquip
	{
		public int id;
		public int num;
	}

	public class Msg_s2c_CompoundEquipAck
	{
		public int result;
		public string error;
	}

	public class Msg_c2s_CompoundCard
	{
		public int id;
	}

	public class Msg_s2c_CompoundCardAck
	{
		public int result;
		public int cardId;
		public int star;
	}

	public class Msg_c2s_UpgradeCard
	{
		public long card;
		public int item;	//exp via zero.
		public int number;
	}

	public class Msg_s2c_UpgradeCardAck
	{
		public string result;
	}

	public class Msg_c2s_AdvanceCard
	{
		public long card;
	}

	public class Msg_s2c_AdvanceCardAck
	{
		public string result;
		public int item_id;
		public int count;
	}

	public class Msg_c2s_AddStar
	{
		public long card;
		public int item;
	}

	public class Msg_s2c_AddStarAck
	{
		public string result;
	}

	public class Msg_c2s_AddSkillLevel
	{
		public long card;
		public int skillIndex;
	}

	public class Msg_s2c_AddSkillLevelAck
	{
		public string result;
		public double time_left;
	}

	public class Msg_c2s_UseItem
	{
		public int itemId;
		public int count;
	}

	public class Msg_s2c_UseItemAck
	{
		public int result; // 0 ok, 1 no item, 2 no room
	}

	public class Msg_c2s_SellItem
	{
		public int itemId;
		public int count;
	}

	public class Msg_s2c_SellItemAck
	{
		public int result;
	}

	public class Msg_s2c_SyncMoney
	{
		public int gold;
		public int diamond;
		public int def_money;
		public int union_money;
		public int arena_money;
	}

	public class Msg_s2c_SyncPower
	{
		public int power;
	}

	/// <summary>
	/// level replaces the player's level, and a change may first record last_level.
	/// </summary>
	public class Msg_s2c_SyncExpLevel
	{
		public int exp;
		public int level;
	}

	/// <summary>
	/// Copied into Group slot by slot, up to its length.
	/// </summary>
	public class Msg_s2c_SyncGroup
	{
		public long[] groupMembers;
	}

	/// <summary>
	/// levelId is 1-based into score, count and level_reset_count.
	/// </summary>
	public class Msg_s2c_SyncScore
	{
		public int levelId;
		public int score;
		public int count;
		public int reset;
	}

	public class task_state
	{
		public int id;
		public int[] param;
		public int state;
	}

	/// <summary>
	/// A task_state with an added progress string, used in the task list reply.
	/// </summary>
	public class TaskData : task_state
	{
		public string progress;
	}

	public class Msg_c2s_GetTaskList
	{
		public int show_type;
		public bool all;
	}

	public class Msg_s2c_GetTaskListAck
	{
		public int show_type;		// 1 白银地下城，2黄金地下城, 3 恶魔地下城
		public GamePlayer.TaskData[] task;
		public string time;
	}

	public class Msg_c2s_GetTaskReward
	{
		public int taskId;
	}

	public class Msg_s2c_GetTaskRewardAck
	{
		public int taskId;
		public int result;
		public int get_soul_stone_count;
	}

	public class Msg_s2c_GetSelfChouJiangLogsAck
	{
		public string error;
		public List<string> player_choujiang_logs;
	}


	public class Msg_c2s_Chouka
	{
		public int type;				// 1 100钻石十连（一定有蓝卡）, 2 免费或钻石低级十连, 3 金币高级十连, 4 金币中级十连, 5 钻石高级十连
	}

	public class LotteryData
	{
		public long cardId;
		public int cardStar;
		public int itemId;
		public int itemNumber;
	}

	public class Msg_s2c_ChoukaAck
	{
		public int result;	// 1 ok, 2 钻石不足, 3 金币不足, 4 冷却时间
		public string error;
		public GamePlayer.LotteryData[] data;
	}


	public class Msg_s2c_SyncChouJiang
	{
		public int onsale_choujiang_count_today;
	}

	public class Msg_s2c_SyncWorldTalk
	{
		public int free_worldtalk_count;
	}

	/// <summary>
	/// Copied field by field into the player's draw counters and timers.
	/// </summary>
	public class Msg_s2c_SyncChouka
	{
		public int free_gold_chouka_count_today;
		public double free_gold_chouka_timer;
		public double free_diamond_chouka_timer;
		public int gold_chouka_count;
		public int diamond_chouka_count;
		public int vip8_chouka_count;
	}

	public class Msg_c2s_BuyYaoShi
	{
	}


	public class Msg_s2c_BuyYaoShiAck
	{
		public string error;
	}

	public class Msg_s2c_BuyPowerAck
	{
		public string error;
	}

	public class Msg_s2c_BuyGoldAck
	{
		public string error;
		public int[] goldnum;
		public int[] boom;
		public int dia_cost;
	}

	public class Msg_c2s_BuyGold
	{
		public int count;
	}

	public class Msg_s2c_SyncBuyCount
	{
		public int buy_power_count_today;
		public int buy_gold_count_today;
	}

	public class Msg_c2s_DefGetReward
	{
		public int enemyGroupNumber;
	}
	public class Msg_s2c_DefGetRewardAck
	{
		public string error;
		public int gold;
		public int def_money;
		public int[] items;
	}

	/// <summary>
	/// def_battle_count is stored in def_id_today, and def_battle_reward replaces the whole array.
	/// </summary>
	public class Msg_s2c_SyncDefense
	{
        public int def_battle_count;
        public bool[] def_battle_reward;
	}
	public class Msg_c2s_SettingLanguage
	{
		public int type;
	}
	public class Msg_c2s_SettingLanguageAck
	{
		public string error;

	}
	/// <summary>
	/// isSweep is passed as it stands to the panel's InitSaoDangBtn.
	/// </summary>
	public class Msy_s2c_Issweep
	{
		public bool[] isSweep;

	}
	/// <summary>
	/// count replaces pay_item_count as a whole array.
	/// </summary>
	public class Msg_s2c_SyncPayItemCount
	{
		public int[] count;
	}

	/// <summary>
	/// level is 1-based into wk_state, and state is stored as it stands.
	/// </summary>
	public class Msg_s2c_SyncWKLevelState
	{
		public int level;
		public int state;
	}

	#endregion
}
