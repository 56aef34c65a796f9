/*
 * Defines the integer codes for every message this program exchanges with its peers, and routes
 * incoming replies to handlers chosen by name. ProcessNetMessage is the entry point: it reads
 * msg.Type, then either forwards the whole Msg through SendMessage using a handler name string, or
 * decodes the body itself for a few types. UpdatePing is polled separately and sends a bodyless
 * Ping on a fixed interval while a client and a local player exist. The constructor stores itself
 * in the static Instance field and fixes the object id used when sending. The nested classes are
 * plain field holders for message bodies, and two of them are read here with BodyToObject.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// Network object for world-level traffic; the static Instance is how other code reaches it.
/// </summary>
public class GameWorld : NetObject {
	/// <summary>
	/// Members carry no explicit values, so each code is its position in this list. eMT_c2s_Ping is
	/// 0, eMT_s2c_PingAck is 1, eMT_s2l_Login is 2, and so on. Inserting, removing or reordering a
	/// member shifts every later code and breaks agreement with whatever peer uses the same
	/// numbering, so new types belong at the end.
	/// </summary>
	public enum MsgType
	{
		eMT_c2s_Ping,						//心跳
		eMT_s2c_PingAck,					//心跳返回
		eMT_s2l_Login,
		eMT_l2s_LoginAck,
		eMT_s2db_DeleteUnion,				//删除联盟
		eMT_s2db_SavePlayer,				//保存玩家
		eMT_s2db_SaveWorld,					//保存世界
		eMT_s2db_LogItem,					//道具流水账日志
		eMT_s2db_LogServer,					//服务器运行日志
		eMT_s2db_LogMoney,					//金币流水账日志
		eMT_s2db_LogLogin,					//登录流水账
		eMT_s2db_LogPay,					//充值流水账
		eMT_c2s_Login,						//玩家登录
		eMT_s2c_LoginAck,					//玩家登录返回
		eMT_c2s_CreatePlayer,				//玩家创建角色
		eMT_s2c_CreatePlayerAck,			//玩家创建角色返回
		eMT_c2s_Chat,						//聊天
		eMT_s2c_ChatAck,					//聊天返回
		eMT_c2s_EnterLevel,					//进入关卡
		eMT_s2c_EnterLevelAck,				//进入关卡返回
		eMT_c2s_SweepLevel,					//扫荡关卡
		eMT_s2c_SweepLevelAck,				//扫荡关卡返回
		eMT_c2s_SearchPlane,				//搜索飞机
		eMT_s2c_SearchPlaneAck,				//搜索飞机返回
		eMT_c2s_AttackPlane,				//攻击飞机
		eMT_s2c_AttackPlaneAck,				//攻击飞机返回
		eMT_c2s_GetUnionInfo,				//获取联盟列表
		eMT_s2c_GetUnionInfoAck,			//获取联盟列表返回
		eMT_c2s_CreateUnion,				//创建联盟
		eMT_s2c_CreateUnionAck,				//创建联盟返回
		eMT_c2s_SearchUnion,				//搜索联盟
		eMT_s2c_SearchUnionAck,				//搜索联盟返回
		eMT_c2s_JoinUnion ,					//申请加入联盟
		eMT_s2c_JoinUnionAck,				//申请加入联盟返回
		eMT_c2s_DestroyUnion,				//解散联盟
		eMT_s2c_DestroyUnionAck,			//解散联盟返回
		eMT_c2s_EnterDefense,				//进入联盟水怪防守
		eMT_s2c_EnterDefenseAck,			//进入联盟水怪防守返回
		
		eMT_c2s_GetArenaInfo,				//获取擂台信息
		eMT_s2c_GetArenaInfoAck,			//获取擂台信息返回
		eMT_c2s_ArenaGetOpponent,			//请求对手
		eMT_s2c_ArenaGetOpponentAck,		//请求对手返回
		eMT_c2s_ArenaBattle,				//锦标赛战斗
		eMT_s2c_ArenaBattleAck,				//锦标赛战斗返回
		eMT_c2s_ArenaGetRank,				//镜标赛排名
		eMT_s2c_ArenaGetRankAck,			//镜标赛排名返回
		eMT_c2s_ArenaCheckLog,				//擂台战报
		eMT_s2c_ArenaCheckLogAck,			//擂台战报返回
		eMT_s2c_ArenaNotifyNewLog,			//新战报提示
		eMT_c2s_ChangeBattleGroup,			//玩家改变战斗组
		eMT_s2c_ChangeBattleGroupAck,		//玩家改变战斗组返回
		
		eMT_c2s_ShareVideo,					//分享战报
		eMT_s2db_SaveUnion,					//保存联盟信息
		
		eMT_c2s_GetLevelInfo,				//获取关卡信息
		eMT_s2c_GetLevelInfoAck,			//获取关卡信息返回
		eMT_c2s_UnionDeclareWar,			//联盟宣战
		eMT_s2c_UnionDeclareWarAck,			//联盟宣战返回
		eMT_c2s_GetLevelDetailInfo,			//获取关卡详细信息
		eMT_s2c_GetLevelDetailInfoAck,		//获取关卡详细信息返回
		
		eMT_c2s_PlayVideo,					//播放战报
		eMT_s2c_PlayVideoAck,
		
		eMT_c2s_CheckUnionMap,				//查看关卡详细信息
		eMT_s2c_CheckUnionMapAck,			//查看关卡详细信息返回
		
		eMT_c2s_GetHolidayRank,				//获取积分排行
		eMT_s2c_GetHolidayRankAck,			//获取积分排行返回
		eMT_c2s_HolidayChouka,				//单抽，连抽
		eMT_s2c_HolidayChoukaAck,			//单抽，连抽返回
		eMT_c2s_GetHolidayReward,			//领取积分奖励
		eMT_s2c_GetHolidayRewardAck,		//领取积分奖励返回
		
		eMT_c2s_PlaceOrder,					//下单
		eMT_s2c_PlaceOrderAck,				//下单返回
		eMT_s2pay_PayTask,					//请求下订单
		eMT_pay2s_PayTaskAck,				//请求下订单返回
		eMT_c2s_QQLogin,					//QQ登录
		eMT_s2l_QQLogin,
		
		eMT_s2db_LogChat,					//玩家聊天写日志请求
		eMT_c2s_ChangeIcon,					//改换头像
		eMT_s2c_ChangeIconAck,				//改换头像返回
		eMT_c2s_ChangeName,					//改换名字
		eMT_s2c_ChangeNameAck,				//改换名字返回
		eMT_c2s_GetPlatformReward,			//平台活动礼物领取
		eMT_s2c_GetPlatformRewardAck,		//平台活动礼物领取返回
		eMT_c2s_GetRecommendedFriends,		//推荐好友
		eMT_s2c_GetRecommendedFriendsAck,	//推荐好友返回
		eMT_c2s_SearchFriend,				//搜索好友
		eMT_s2c_SearchFriendAck,			//搜索好友返回
		/// <summary>
		/// Sits between the friend and world boss groups, so its position fixes the codes of
		/// everything after it.
		/// </summary>
		eMT_gw2s_Regist,									//Gw服务器注册Gate接口 
		eMT_c2s_GetBossInfo,				//获取世界BOSS信息
		eMT_s2c_GetBossInfoAck,				//获取世界BOSS信息结果
		eMT_c2s_AttackBoss,					//攻击世界BOSS
		eMT_s2c_AttackBossAck,				//攻击世界BOSS结果
		eMT_c2s_AddBuff,					//世界BOSS加BUFF
		eMT_s2c_AddBuffAck,					//世界BOSS加BUFF结果
		eMT_c2s_ResetCD,					//世界BOSS清除CD
		eMT_s2c_ResetCDAck,					//世界BOSS清除CD结果
		eMT_c2s_ResetJJC_CD,				//锦标赛清除CD
		eMT_s2c_ResetJJC_CDAck, 			//锦标赛清除CD结果
		eMT_c2s_iosCanPlaceOrder,			//iOS验证是否能下单
		eMT_s2c_iosCanPlaceOrderAck,		//iOS验证是否能下单返回
		eMT_c2s_iosDeliverOrder,			//发货请求
		eMT_s2c_iosDeliverOrderAck,			//发货请求返回
		
		eMT_s2db_LogQuestion,					//反馈意见日志请求
		eMT_c2s_SendQuestion,					//反馈意见
		eMT_s2c_SendQuestionAck,				//反馈意见返回
		eMT_c2s_WK_Battle,							//通关
		eMT_s2c_WK_BattleAck,						//通关返回
		eMT_c2s_GetWKReward,						//领取神秘徽章
		eMT_s2c_GetWKRewardAck,						//领取神秘徽章返回
		eMT_c2s_BindAccount,						//绑定密保
		eMT_s2c_BindAccountAck,						//绑定密保返回
		eMT_s2l_BindAccount,						//绑定密保服务器请求
		eMT_l2s_BindAccountAck,						//绑定密保服务器请求返回
		eMT_s2l_LockAccount,						//封禁账号服务器请求
		eMT_l2s_LockAccountAck,						//封禁账号服务器请求返回
		eMT_c2s_ClickLink,							//点击链接获得奖励请求
		eMT_s2c_MsgBox,								//错误信息弹出框
		eMT_c2s_SDK_Login,							//SDK登陆请求
		eMT_l2s_Pay,								//请求服务器下订单
		eMT_s2l_PayAck,								//请求服务器下订单返回
		eMT_s2l_Regist,								//账号服务器注册Gate服务器
		eMT_l2s_Task,								//请求服务器领取任务
		eMT_s2l_TaskAck,							//请求服务器领取任务结果
		eMT_s2db_LogCode,							//请求日志服务器记录下注码日志
		eMT_c2s_LuckyChouJiang,						//抽奖协议
		eMT_s2c_LuckyChouJiangAck,					//抽奖协议返回
		eMT_c2s_GetLuckyChouJiangInfo,				//获取抽奖信息协议
		eMT_s2c_GetLuckyChouJiangInfoAck,			//获取抽奖信息协议返回
		eMT_c2s_autoAttackBoss,						//自动攻击boss
		eMT_s2c_autoAttackBossAck,					//自动攻击boss返回
		eMT_c2s_BuyAreanFightNum,					//锦标赛购买挑战次数
		eMT_s2c_BuyAreanFightNumAck,				//锦标赛购买挑战次数返回
		eMT_c2s_Turn,								//天天转
		eMT_s2c_TurnAck,							//天天转返回
		eMT_c2s_GetTurnInfo,						//获取天天转信息
		eMT_s2c_GetTurnInfoAck,						//获取天天转信息返回
		eMT_c2s_GetAllReward,						//获取全部奖励信息
		eMT_s2c_GetAllRewardAck,					//获取全部奖励信息返回
		/// <summary>
		/// Last member and the highest code; append new types after this one so existing values
		/// stay fixed.
		/// </summary>
		eMT_s2c_GetTurnIsOpen,						//天天转开服第三天之后才开放
	}

	/// <summary>
	/// Alias whose value is copied from MsgType, so it follows any renumbering of that enum
	/// automatically.
	/// </summary>
	public enum MessageID
	{
		c2s_ClickLink = MsgType.eMT_c2s_ClickLink,
	}

	/// <summary>
	/// Aliases for the three Turn request codes; each value is taken from MsgType rather than
	/// written as a number.
	/// </summary>
	public enum enMessage
	{
		C2S_TurnReq = MsgType.eMT_c2s_Turn,
		C2S_TurnInfoReq = MsgType.eMT_c2s_GetTurnInfo,
		C2S_TurnAllRewardReq = MsgType.eMT_c2s_GetAllReward,
	}
	
	/// <summary>
	/// Implicit values World = 0, Union = 1, System = 2, Private = 3; reordering changes them.
	/// </summary>
	public enum ChannelType
	{
		World,				//世界
		Union,				//联盟
		System,				//系统
		Private	,			//私聊
	}
	
	/// <summary>
	/// Implicit values IOS = 0, QQ = 1, WX = 2.
	/// </summary>
	public enum LoginType {
		IOS,
		QQ,
		WX,
	}

	/// <summary>
	/// Each construction overwrites the static Instance, so the most recently built GameWorld wins.
	/// The id is fixed at 1 rather than allocated, and GetID() returns it when UpdatePing sends.
	/// </summary>
	public GameWorld()
	{
		Instance = this;
		_id = 1;
	}

	public static GameWorld Instance;

	/// <summary>
	/// Reports the class kind as the eNC_World value of Client.NetClassType.
	/// </summary>
	public override int GetClassType() { return (int)Client.NetClassType.eNC_World;}

	/// <summary>
	/// Dispatch has two stages that both run for every message. The leading if statements are
	/// tested independently of each other and of the switch. None of their types has a case in the
	/// switch, so afterwards those messages fall through every default and match nothing. Handler
	/// names are plain strings, so a renamed or misspelled handler is not caught when compiling.
	/// Adding a type both as an if and as a case would make it dispatch twice.
	/// </summary>
	public override void ProcessNetMessage(Msg msg) 
	{
		// Holiday rank, draw and reward replies are handled by the if chain rather than by the
		// switch below.
		if (msg.Type == (int)MsgType.eMT_s2c_GetHolidayRankAck) {
			SendMessage("OnHolidayRankAck",msg);
		}
		
		if (msg.Type == (int)MsgType.eMT_s2c_HolidayChoukaAck) {
			SendMessage("OnHolidayChoukaAck",msg);
		}
		
		if (msg.Type == (int)MsgType.eMT_s2c_GetHolidayRewardAck) {
			SendMessage("OnGetHolidayRewardAck",msg);
		}
		
		if (msg.Type == (int)MsgType.eMT_s2c_LoginAck) {
			SendMessage("OnLoginAck",msg);
		}
		
		if (msg.Type == (int)MsgType.eMT_s2c_ChatAck) {
			SendMessage("OnChatAck",msg);
		}
		
		// The sweep reply goes to a handler named OnQuickBattleAck, so the handler name does not
		// match the message name.
		if (msg.Type == (int)MsgType.eMT_s2c_SweepLevelAck) 
		{
			Debug.Log("扫荡gameworld");
			SendMessage("OnQuickBattleAck",msg);
		}
		
		if ( msg.Type == (int)MsgType.eMT_s2c_SearchPlaneAck ) {
			SendMessage("OnSearchAck",msg);
		}
		
		// AttackPlane replies go to OnRobBoatAck, another handler whose name differs from its
		// message.
		if ( msg.Type == (int)MsgType.eMT_s2c_AttackPlaneAck ) {
			SendMessage("OnRobBoatAck",msg);
		}
		
		if ( msg.Type == (int)MsgType.eMT_s2c_DestroyUnionAck ) {
			Debug.Log("OnDestroyUnionAck1");
			SendMessage("OnDestroyUnionAck",msg);
		}
		
		if ( msg.Type == (int)MsgType.eMT_s2c_SearchUnionAck ) {
			Debug.Log("searchunion1");
			SendMessage("OnSearchUnionAck",msg);
		}
		
		if ( msg.Type == (int)MsgType.eMT_s2c_EnterLevelAck ) {
			SendMessage("OnEnterLevelAck",msg);
		}
		
		if ( msg.Type == (int)MsgType.eMT_s2c_CreatePlayerAck ) {
			SendMessage("OnCreatePlayerAck",msg);
		}
		
		
		// Cases are spread over four nested switches, each reached only through the default of the
		// one above. A type that matches no case at any level and no if above is dropped without
		// any log.
		switch((MsgType)msg.Type)
		{
			case MsgType.eMT_s2c_EnterDefenseAck:
				SendMessage("OnEnterDefenseAck",msg);
				break;
			// Recognised but consumed with no action, so it never reaches any handler.
			case MsgType.eMT_s2c_ArenaNotifyNewLog:
				break;
			case MsgType.eMT_s2c_ArenaGetOpponentAck:
				Debug.Log("MsgType.eMT_s2c_GetOpponentAck");
				SendMessage("OnOpponentAck",msg);
				break;
			case MsgType.eMT_s2c_ArenaGetRankAck:
				Debug.Log("MsgType.eMT_s2c_GetRankAck");
				SendMessage("OnRankAck",msg);
				break;
			case MsgType.eMT_s2c_ArenaCheckLogAck:
				Debug.Log("MsgType.eMT_s2c_CheckLogAck");
				SendMessage("OnRecordAck",msg);
				break;
			case MsgType.eMT_s2c_GetArenaInfoAck:
				Debug.Log("MsgType.eMT_s2c_GetArenaInfoAck");
				SendMessage("OnJJCPlayerInfoAck",msg);
				break;
			case MsgType.eMT_s2c_ArenaBattleAck:
				Debug.Log("MsgType.eMT_s2c_ArenaBattleAck");
				SendMessage("OnJJCFightAck",msg);
				break;
			// Note the handler is SetGroupAck, not an On-prefixed name.
			case MsgType.eMT_s2c_ChangeBattleGroupAck:
				Debug.Log("MsgType.eMT_s2c_ChangeBattleGroupAck");
				SendMessage("SetGroupAck",msg);
				break;
			case MsgType.eMT_s2c_GetLevelInfoAck:
				SendMessage("OnGetLandsInfoAck",msg);
				break;
			case MsgType.eMT_s2c_UnionDeclareWarAck:
				SendMessage("OnUnionCallWarAck",msg);
				Debug.Log("eMT_s2c_UnionDeclareWarAck");
				break;
			case MsgType.eMT_s2c_GetLevelDetailInfoAck:
				SendMessage("OnGetLandInfoAck",msg);
				break;
			case MsgType.eMT_s2c_PlayVideoAck:
				SendMessage("PlayVideoAck",msg);
				break;
			case MsgType.eMT_s2c_CheckUnionMapAck:
				SendMessage("OnCheckUnionMap",msg);
				break;
			case MsgType.eMT_s2c_ChangeIconAck:
				SendMessage("OnChangeIconAck",msg);
				break;
			case MsgType.eMT_s2c_ChangeNameAck:
				SendMessage("OnChangeNameAck",msg);
				break;
			case MsgType.eMT_s2c_GetPlatformRewardAck:
				SendMessage("OnGetPlatformRewardAck",msg);
				break;
			case MsgType.eMT_s2c_GetRecommendedFriendsAck:
				SendMessage("OnGetSysFriendsAck",msg);
				break;
			case MsgType.eMT_s2c_SearchFriendAck:
				SendMessage("OnSearchFriendAck",msg);
				break;
			case MsgType.eMT_s2c_GetBossInfoAck:
				SendMessage("OnGetBossInfoAck",msg);
				break;
			case MsgType.eMT_s2c_AttackBossAck:
				SendMessage("OnAttackBossAck",msg);
				break;
			case MsgType.eMT_s2c_AddBuffAck:
				SendMessage("OnAddBuffAck",msg);
				break;
			case MsgType.eMT_s2c_ResetCDAck:
				SendMessage("OnResetCDAck",msg);
				break;
			case MsgType.eMT_s2c_ResetJJC_CDAck:
				SendMessage("OnResetJJC_CDAck",msg);
				break;
			case MsgType.eMT_s2c_iosCanPlaceOrderAck:
				SendMessage("OnCanPlaceOrderAck",msg);
				break;
			case MsgType.eMT_s2c_iosDeliverOrderAck:
				SendMessage("OnDeliverOrderAck",msg);
				break;
			case MsgType.eMT_s2c_LuckyChouJiangAck:
				SendMessage("OnLuckyChouJiangAck",msg);
				break;
			case MsgType.eMT_s2c_GetLuckyChouJiangInfoAck:
				SendMessage("OnGetLuckyChouJiangInfoAck",msg);
				break;
			case MsgType.eMT_s2c_autoAttackBossAck:
				SendMessage("OnAutoAttackBossAck",msg);
				break;
			case MsgType.eMT_s2c_BuyAreanFightNumAck:
				SendMessage("OnBuyjjccountAck",msg);
				break;
			case MsgType.eMT_s2c_TurnAck:
				SendMessage("OnTurnAck",msg);
				break;
			case MsgType.eMT_s2c_GetTurnInfoAck:
				SendMessage("OnTurnInfoAck",msg);
				break;
			case MsgType.eMT_s2c_GetAllRewardAck:
				SendMessage("OnTurnAllRewardAck",msg);
				break;
			// Handled inline rather than by name: the body is decoded into the nested
			// eMT_s2c_GetTurnIsOpen class, and only its turnOpen flag is stored on the
			// UiWheelsInfoAck singleton. The enum member and the class share one name.
			case MsgType.eMT_s2c_GetTurnIsOpen:
				eMT_s2c_GetTurnIsOpen ack = msg.BodyToObject<eMT_s2c_GetTurnIsOpen>();
				PureSingleton<UiWheelsInfoAck>.instance.TurnOpen = ack.turnOpen;
				break;
			// Reached by every type without a case above, including all the types already handled
			// by the if chain.
			default :
				switch ((MsgType)msg.Type)
				{
					case MsgType.eMT_s2c_SendQuestionAck:
						SendMessage("OnSendQuestionAck",msg);
						break;
					case MsgType.eMT_s2c_WK_BattleAck:
						SendMessage("OnWKBattleAck",msg);
						break;
					case MsgType.eMT_s2c_GetWKRewardAck:
						SendMessage("OnGetWKRewardAck",msg);
						break;
					case MsgType.eMT_s2c_BindAccountAck:
						SendMessage("OnBindAccountAck",msg);
						break;
					default :
						switch((MsgType)msg.Type)
						{
							case MsgType.eMT_s2c_GetUnionInfoAck:
								SendMessage("OnGetUnionInfoAck",msg);
								break;
							case MsgType.eMT_s2c_CreateUnionAck:
								SendMessage("OnCreateUnionAck",msg);
								break;
							default:
								// Innermost level; it has no default, so anything unmatched here
								// ends with no effect.
								switch((MsgType)msg.Type)
								{
									case MsgType.eMT_s2c_JoinUnionAck:
										SendMessage("OnJoinUnionAck",msg);
										break;
									case MsgType.eMT_s2c_PlaceOrderAck:
										SendMessage("OnPlaceOrderAck",msg);
										break;
									// The body's msg string goes through DataSet.GetErrorString
									// before being shown, so the server sends a key rather than
									// display text. The two extra arguments to UIDialog.Open are
									// passed as null.
									case MsgType.eMT_s2c_MsgBox:
										Msg_s2c_MsgBox msgBox = msg.BodyToObject<Msg_s2c_MsgBox>();
										UIDialog.Open(DataSet.GetErrorString(msgBox.msg),null,null);
										break;
									// Ping replies are accepted and ignored; nothing here records
									// or measures them.
									case MsgType.eMT_s2c_PingAck:
										break;
								}
								break;
						}
						break;
				}
				break;
		}

	}

	#region ping
	/// <summary>
	/// Seconds gathered since the last ping. It is not reset while the client or local player is
	/// missing, so it resumes from its old value once both exist again.
	/// </summary>
	float ping_timer = 0;
	/// <summary>
	/// Must be polled regularly, for example once per frame, because time advances only through
	/// these calls. No ping is sent and the timer does not advance unless both Client.Instance and
	/// GamePlayer.LocalPlayer are non-null.
	/// </summary>
	public void UpdatePing() {
		if (Client.Instance != null && GamePlayer.LocalPlayer != null) {
			ping_timer += RealTime.deltaTime;
			// The test is strictly greater than. If client_ping_time were 30 and frames took 0.02
			// s, the ping would go out on the first frame that pushes the total past 30. The timer
			// then drops to 0, so any overshoot is discarded rather than carried into the next
			// interval.
			if (ping_timer > DataSet.world.client_ping_time) {
				ping_timer = 0;
				// The body is null; the Ping code alone is the message.
				Client.Instance.SendMessage(GetID(),(int)MsgType.eMT_c2s_Ping,null);
			}
		}
	}
	#endregion

	#region 和账号服务器通信的数据结构
	/// <summary>
	/// Bodies for the exchange with the login side, keyed by the client's network id.
	/// </summary>
	public class Msg_s2l_Login {
		public long clientNetId;
		public string user;
		public string password;
	}

	public class Msg_l2s_LoginAck {
		public long clientNetId;
		public int result;
		public int accountId;
	}
	#endregion

	#region 和Client通信的数据结构
	public class Msg_c2s_Chat {
		public int channel;
		public string name;
		public string content;
	}
	
	/// <summary>
	/// The link_type, arg1, arg2 and arg3 fields have the same names and types as
	/// Msg_c2s_ClickLink, so a chat line can carry the values later sent back in a ClickLink
	/// request.
	/// </summary>
	public class Msg_s2c_Chat{
		public int channel;
		public long player_id;
		public string name;
		public int vipLevel;
		public string content;
		public string link;
		public long videoId;
		public string time;
		public int link_type;
		public long arg1;
		public int arg2;
		public string arg3;
	}
	
	/// <summary>
	/// Carries both plain credentials and platform fields (openid, openkey, pay_token, pf, pfkey);
	/// type selects the login kind.
	/// </summary>
	public class Msg_c2s_Login {
		public string user;
		public string password;
		public string device;
		public string mark;
		public bool visitor;
		public string visitor_name;
		public int type;
		public string openid;
		public string openkey;
		public string pay_token;
		public string appid;
		public string appkey;
		public string pf;
		public string pfkey;
	}

	/// <summary>
	/// result is a string, unlike Msg_l2s_LoginAck, which uses an int. playerData is an opaque byte
	/// array decoded elsewhere.
	/// </summary>
	public class Msg_s2c_LoginAck {
		public string result;
		public string lock_date;
		public int account_id;
		public bool visitor;
		public bool unbind;
		public byte[] playerData;
	}
	
	/// <summary>
	/// group lists long ids of the units sent into the level; the same shape appears in
	/// Msg_c2s_Battle, Msg_c2s_WK_Battle and Msg_c2s_AttackBoss.
	/// </summary>
	public class Msg_c2s_EnterLevel {
		public int levelId;
		
		public long[] group;
	}
	
	/// <summary>
	/// map arrives as raw bytes, while static_map is a string.
	/// </summary>
	public class Msg_s2c_EnterLevelAck {
		public string result;
		public string static_map;
		public byte[] map;
	}
	
	public class Msg_c2s_SweepLevel {
		public int levelId;
		public int gold;
		public int exp;
	}
	
	public class Msg_s2c_SweepLevelAck {
		public string result;
		public int gold;
		public int exp;
		public int [] items;
		public int [] ext_items;
	}
	
	public class Msg_c2s_CreatePlayer {
		public int actorIndex;
		public string icon;
		
		public string name;
	}
	
	public class Msg_s2c_CreatePlayerAck {
		public string result;
		public byte[] playerData;
	}
	
	
	public class Msg_c2s_SearchPlane {
		public long plane_id;
	}
	
	/// <summary>
	/// Reply to a plane search, carrying the plane, its owner's PlayerInfo and a search count.
	/// </summary>
	public class Msg_s2c_SearchPlaneAck {
		public int search_count;
		public string error;
		public GamePlane.PlaneInfo pi;
		public PlayerInfo playerInfo;
		public int fc;
	}
	
	public class Msg_c2s_AttackPlane {
		public long my_planeId;
		public long planeId;
	}
	
	public class Msg_s2c_AttackPlaneAck {
		public string error;
		public string scene;
		public string video;
		public int exp;
		public int gold;
	}
	
	/// <summary>
	/// One union entry, used both in the union list reply and in the single-union search reply.
	/// </summary>
	public class UnionAskInfo  {
		public long id;
		
		public int guid;
		
		public string icon;
		
		public string name;
		
		public string declaration;
		
		public int minLevel;
		public bool ask;
	}
	public class Msg_s2c_GetUnionInfoAck {
		public string error;
		public UnionAskInfo [] unions;
	}
	
	public class Msg_c2s_CreateUnion {
		
		public string icon;
		
		public string name;
		public string declaration;
	}
	
	public class Msg_s2c_CreateUnionAck{
		public string error;
	}
	
	public class Msg_c2s_SearchUnion{
		public int unionId;
	}
	public class Msg_s2c_SearchUnionAck{
		public string error;
		public UnionAskInfo union;
	}

	public class Msg_c2s_JoinUnion{
		public long unionId;
	}
	
	public class Msg_s2c_JoinUnionAck{
		public string error;
	}
	
	
	//获取关卡信息
	public class Msg_c2s_GetLevelInfo {
		public int []level_ids;
	}
	
	/// <summary>
	/// Per-level ownership and war state: the owning union, the union that declared war on it, and
	/// the cost of declaring war now and next.
	/// </summary>
	public class LvInfo {
		public int level_id;
		
		public long owner_union_id;
		public string owner_union_name;
		public string owner_union_icon;
		
		public string owner_occupy_time;
		
		public long declared_war_union_id;
		public string declared_war_union_name;
		public string declared_war_union_icon;
		
		
		public string declared_war_time;
		
		public int declare_war_gold;
		
		public int declare_war_gold_next;
		
		public float declare_war_delay_time;
		public bool declare_war_end;
	}	
	
	/// <summary>
	/// The my_ fields describe the requesting player's own union; owner holds one LvInfo per
	/// reported level.
	/// </summary>
	public class Msg_s2c_GetLevelInfoAck {
		
		public int my_territory_count;
		
		public int my_declare_war_count;
		
		public string my_max_occupy_time;
		public int my_ub_rate;
		public int my_gold_rate;
		
		public LvInfo[] owner;
	}
	
	public class Msg_c2s_GetLevelDetailInfo {
		public int level_id;
	}
	
	/// <summary>
	/// SimpleInfo reuses LvInfo; declare_man and cards add detail beyond that summary.
	/// </summary>
	public class Msg_s2c_GetLevelDetailInfoAck {
		
		public LvInfo SimpleInfo;
		public PlayerInfo declare_man;
		public GameUnion.MercenaryInfo[] cards;
	}
	
	public class Msg_c2s_DeclareWar {
		public int level_id;
		public int gold;
	}
	
	public class Msg_s2c_DeclareWarAck {
		public string error;
	}
	
	public class Msg_c2s_EnterDefense {
		public int defenseId;
	}
	
	public class Msg_s2c_EnterDefenseAck{
		public string error;
		public byte[] map;
	}
	
	public class Msg_c2s_DestroyUnion {
		public long unionid;
	}
	
	public class Msg_s2c_DestroyUnionAck {
		public string error;
	}
	
	public class Msg_s2c_GetArenaAck {
		
		public ArenaMemberInfo arenaMember;
	}
	public class Msg_s2c_GetOpponentAck{
		public ArenaMemberInfo[] opponents;
	}

	public class Msg_c2s_Battle{
		public long op;
		public long [] group;
	}
	
	/// <summary>
	/// Shared reply shape for arena battles, with scene and video strings as in the other battle
	/// replies.
	/// </summary>
	public class Msg_s2c_BattleAck {
		public string result;
		public string scene;
		public string video;
		public int[] reward_itemId;
		public int[] reward_itemNum;
	}
	
	public class Msg_s2c_GetRank{
		
		public ArenaMemberInfo[]data;
	}
	public class Msg_s2c_GetLog{
		public string data;
	}
	
	public class Msg_c2s_ChangeBattleGroup {
		public long[] group;
	}
	
	public class Msg_s2c_ChangeBattleGroupAck {
		public int result;
	}
	
	public class Msg_c2s_LuckyChouJiang {
		public int type;
	}
	
	/// <summary>
	/// The lottery and holiday draw replies share the GamePlayer.LotteryData element type.
	/// </summary>
	public class Msg_s2c_LuckyChouJiangAck {
		public string error;
		public GamePlayer.LotteryData[] data;
	}
	
	public class Msg_s2c_GetLuckyChouJiangInfoAck {
		
		public string error;
		public int storeDiamond;
		public List<string> Luckiers_logs;
	}
	
	public class Msg_c2s_ShareVideo {
		public int channel;
		public long vedioId;
		public string text;
	}
	
	public class Msg_c2s_PlayVideo {
		public long vedioId;
	}
	
	public class Msg_s2c_PlayVideoAck {
		public string error;
		public string static_map;
		public string scene;
		public string video;
		public bool victory;
		public string attackerName;
		public string attackerIcon;
		public int attackerLevel;
		public string targetName;
		public string targetIcon;
		public int targetLevel;
	}
	
	public class Msg_c2s_CheckUnionMap {
		public int level_id;
	}
	
	public class Msg_s2c_CheckUnionMapAck {
		
		public string error;
		public byte[] map;
	}
	
	/// <summary>
	/// Holiday rank reply carrying ranked players, scores, the caller's own rank and score, and
	/// remaining free time.
	/// </summary>
	public class Msg_s2c_GetHolidayRankAck {
		
		public PlayerInfo[] players;
		public int[] scores;
		public int my_rank;
		public int my_score;
		public float my_free_time_left;
	}
	
	public class Msg_c2s_HolidayChouka {
		public int type;
	}
	
	public class Msg_s2c_HolidayChoukaAck {
		
		public string error;
		public GamePlayer.LotteryData[] data;
	}
	
	public class Msg_s2c_GetHolidayRewardAck {
		
		public string error;
	}
	
	public class Msg_c2s_PlaceOrder {
		public int order_id;
	}
	
	/// <summary>
	/// Reply to PlaceOrder with an error string, a numeric code and a balance.
	/// </summary>
	public class Msg_s2c_PlaceOrderAck {
		public string error;
		public int code;
		public int balance;
	}

	public class Msg_c2s_iosCanPlaceOrder{
		public int order_id;
	}

	public class Msg_s2c_iosCanPlaceOrderAck{
		public bool result;
	}

	/// <summary>
	/// iOS delivery request that sends the store receipt string together with the order id.
	/// </summary>
	public class Msg_c2s_iosDeliverOrder {
		public int order_id;
		public string receipt;
	}

	public class Msg_s2c_iosDeliverOrderAck{
		public string error;
		public string status;
	}
	
	public class Msg_c2s_ChangeIcon {
		public string icon;
	}
	
	public class Msg_s2c_ChangeIconAck {
		public string error;
		public string icon;
	}
	
	public class Msg_c2s_ChangeName {
		public string name;
	}
	
	public class Msg_s2c_ChangeNameAck {
		public string error;
		public string name;
	}
	
	public class Msg_c2s_GetPlatformReward {
		public string code;
	}
	
	public class Msg_s2c_GetPlatformRewardAck {
		public string error;
	}

	public class Msg_c2s_TurnAck{
		public string error;
		public int turnId;
	}
	public class Msg_c2s_TurnInfoAck {
		public bool turnOpen;
		public int[] zhuanpan_reward_record;
	}
	public class Msg_c2s_TurnAllRewardAck{
		public string error;
		public int[] data;
	}

	/// <summary>
	/// Has no fields; the request is identified by its type alone.
	/// </summary>
	public class Msg_c2s_BuyAreanFightNum {



	}



	public class Msg_s2c_BuyAreanFightNumAck {

		public string error;


	}


	
	public class Msg_c2s_AutoAttackBoss {
		public int playerId;
	}
	
	public class Msg_s2c_AutoAttackBossAck {
		public string error;
	}
	
	/// <summary>
	/// SDK login request with a type, a user and a free-form msg string.
	/// </summary>
	public class Msg_c2s_SDK_Login {
		public int type;
		public string user;
		public string msg;
	}

	public class Msg_c2s_ClickLink {
		public int link_type;
		public long arg1;
		public int arg2;
		public string arg3;
	}

	/// <summary>
	/// Read by the MsgBox case above; msg is the key passed to DataSet.GetErrorString.
	/// </summary>
	public class Msg_s2c_MsgBox {
		public string msg;
	}

	public class Msg_c2s_BindAccount {
		public string question;
		public string answer;
	}
	
	public class Msg_s2c_BindAccountAck {
		public string error;
	}
	
	public class Msg_c2s_GetWKReward {
		public int level;
	}
	
	
	public class Msg_s2c_GetWKRewardAck {
		public string error;
		public int gold;
		public int [] items;
	}
	
	public class Msg_c2s_WK_Battle {
		public int level;
		public long[] group;
	}
	
	/// <summary>
	/// items is a bool here, not an array as in Msg_s2c_GetWKRewardAck.
	/// </summary>
	public class Msg_s2c_WK_BattleAck {
		public string error;
		public int level;
		public string scene;
		public string video;
		public bool items;
	}

	public class Msg_c2s_SendQuestion {
		public string title;
		public string msg;
	}
	
	public class Msg_s2c_SendQuestionAck {
		public string error;
	}

	
	public class Msg_s2c_ResetCDAck {
		public string error;
	}

	public class Msg_c2s_AddBuff {
		public int type;
	}
	
	public class Msg_s2c_AddBuffAck {
		public string error;
		public bool success;
	}
	
	public class Msg_c2s_AttackBoss {
		public long [] group;
	}
	
	/// <summary>
	/// World boss attack reply: battle scene and video strings plus gold and def_money amounts.
	/// </summary>
	public class Msg_s2c_AttackBossAck {
		public string error;
		public string scene;
		public string video;
		public int gold;
		public int def_money;
	}
	
	/// <summary>
	/// One entry in the world boss damage ranking, with the player, their cards and the damage
	/// dealt.
	/// </summary>
	public class PlayerDamageInfo{
		public PlayerInfo player;
		public CardInfo[] cards;
		public int damage;
		/// <summary>
		/// Sums fc over the cards and skips null slots. Cards with fc 100, then null, then 250 give
		/// 350, and an empty array gives 0. A null cards array throws NullReferenceException at
		/// cards.Length.
		/// </summary>
		public int fc() {
			int ret = 0;
			for (int i = 0; i < cards.Length; ++ i)
				if (cards[i] != null)
					ret += cards[i].fc;
			return ret;
		}
	}
	/// <summary>
	/// Boss state, the caller's own rank, damage, cooldown and buff, the time left, and the damage
	/// ranking.
	/// </summary>
	public class Msg_s2c_GetBossInfoAck {
		public string error;
		
		public int boss_hp;
		public int boss_maxhp;
		
		public int my_rank;
		public int my_damage;
		
		public float my_cd;
		public string my_buff;
		
		public float time_left;
		
		
		public PlayerDamageInfo[] rank;
	}
	
	public class Msg_s2c_GetRecommendedFriendsAck {
		
		public GameFriendMgr.Friend[] friends;
	}
	
	public class Msg_c2s_SearchFriend {
		public string name;
	}
	
	public class Msg_s2c_SearchFriendAck {
		
		public string error;
		
		public GameFriendMgr.Friend friend;
	}
	
	/// <summary>
	/// Body decoded by the GetTurnIsOpen case in ProcessNetMessage; its name repeats the MsgType
	/// member.
	/// </summary>
	public class eMT_s2c_GetTurnIsOpen{
		public bool turnOpen;

	}

	#endregion
}
