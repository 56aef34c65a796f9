/*
 * Client-side copy of a union: its profile fields, gold and arena log list, plus the message types
 * and payload classes exchanged with the server for union actions. The constructor and each load
 * publish the object through the static Instance, and a leave ack with no error destroys it and
 * clears Instance. OnSerialize persists the fields and stores the logs as link ids.
 * ProcessNetMessage routes each server ack to a named handler through SendMessage.
 * GetMercenaryInfo searches member arrays such as the one carried by the member list ack.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameUnion : NetObject {

	/// <summary>
	/// Holds the most recently constructed or loaded union; set to null after a leave ack with no
	/// error.
	/// </summary>
	public static GameUnion Instance;
	public int guid;
	public string icon;
	public string name;
	public string notice;
	public int condition;
	public int minLevel;
	public string declaration;
	public int gold;
       
	/// <summary>
	/// Kept in order of addition; entries come from link ids on load or from AddLog messages, and
	/// can be null where a resolved object is not a GameArenaLog.
	/// </summary>
	public List<GameArenaLog> logs;
	public GameUnion()
        {
		Instance=this;
		logs= new List<GameArenaLog>();
	}
	
	

	public override int GetClassType()
	{
		return (int)CLASSTYPE.CT_GAMEUNION;
	}
		
	/// <summary>
	/// Ordered ranks, with Soldier at 0 and Commander at 3.
	/// </summary>
	public enum LevelType
        {
            Soldier = 0,
            Captain,
			Colonel,
            Commander
        };
        public class MemberInfo
        {
            public long id;
            public PlayerInfo pi;
            public int level;
            /// <summary>
            /// Slots may be null; GetMercenaryInfo skips empty ones.
            /// </summary>
            public MercenaryInfo[] mercenary;
            public int active_value;
        }

         public class MercenaryInfo
        {
            public MemberInfo owner;
            public int price;
            public int attacker_money;
            public int defenser_money;
            public int level_id;
            public bool declare_war;
            public bool guard;
            public float timeElpased;
            public CardInfo card;
         
        }

        /// <summary>
        /// Scans each member's mercenary slots in order and returns the first non-null one whose
        /// card id matches, or null if none does. For example, with members A and B, a match in B's
        /// slot 0 is returned only if no slot of A matched. An empty member array returns null at
        /// once.
        /// </summary>
        public static MercenaryInfo GetMercenaryInfo(MemberInfo[] mi, long card_id)
        {
            for (int i = 0; i < mi.Length; i++)
            {
                for (int j = 0; j < mi[i].mercenary.Length; j++)
                { 
                   if (mi[i].mercenary[j] != null && mi[i].mercenary[j].card.id == card_id)
                   {
                          return mi[i].mercenary[j];
                   }
                }
            }

            return null;
        }
     
		  public override void OnSerialize(bool load, Serialize s, Document.SNode node)
        {
            if (load)
            {
                guid = node.get("guid", guid);
                // Strings fall back to empty rather than to their current value, while the ints
                // keep their current value when a key is missing.
                icon = node.get<string>("icon", string.Empty);
                name = node.get<string>("name", string.Empty);
                notice = node.get<string>("notice", string.Empty);
                condition = node.get("condition", condition);
                minLevel = node.get("minLevel", minLevel);
                declaration = node.get<string>("declaration", string.Empty);
                gold = node.get("gold", gold);

                // Logs are stored as link ids, and a missing key gives an empty array and so an
                // empty list. Clearing first stops a reload from appending to earlier entries.
                long[] logIds = node.get("logs", new long[0]);
                logs.Clear();
                for (int i = 0; i < logIds.Length; ++i)
                { 
                  logs.Add(s.ResolveLinkID(logIds[i]) as GameArenaLog);
                }
                // Instance is set again so that the loaded object is the one published, even if
                // another union was constructed since.
                Instance = this;
            }
            else
            {
                node.put("guid", guid);
                node.put("icon", icon);
                node.put("name", name);
                node.put("notice", notice);
                node.put("condition", condition);
                node.put("minLevel", minLevel);
                node.put("declaration", declaration);
                node.put("gold", gold);

                // Each log is saved as a link id in list order, the same order in which load
                // restores them.
                long[] logIds = new long[logs.Count];
                for (int i = 0; i < logIds.Length; ++i)
                {
                    logIds[i]=s.SaveLinkID(logs[i]);
                }
                node.put("logs",logIds);
                
            }
        }	
		
		/// <summary>
		/// Each request takes an even value and its ack the next odd one, held in place by the
		/// explicit values. eMT_s2c_AddLog breaks the pattern at 26, which moves
		/// eMT_c2s_GetAvliableMCList to 27 and puts its ack at 28.
		/// </summary>
		public enum MsgType
        {
			eMT_c2s_SetNotice=0,
			eMT_s2c_SetNoticeAck = 1,
			eMT_c2s_LevelUp,
			eMT_s2c_LevelUpAck = 3,
			eMT_c2s_LevelDown,
			eMT_s2c_LevelDownAck = 5,
			eMT_c2s_LeaveUnion,
			eMT_s2c_LeaveUnionAck = 7,
            eMT_c2s_SendMercenary,
            eMT_s2c_SendMercenaryAck = 9,
            eMT_c2s_RecvMercenary,
            eMT_s2c_RecvMercenaryAck = 11,
            eMT_c2s_AcceptPlayer,
            eMT_s2c_AcceptPlayerAck = 13,
			eMT_c2s_GetAskList,
			eMT_s2c_GetAskListAck = 15,
            eMT_c2s_GetMemberList,
            eMT_s2c_GetMemberListAck = 17,
            eMT_c2s_SetAskInfo,
            eMT_s2c_SetAskInfoAck = 19,
            eMT_c2s_SendMercenaryToLevel,
            eMT_s2c_SendMercenaryToLevelAck = 21,
            eMT_c2s_CancelMercenaryFromLevel,
            eMT_s2c_CancelMercenaryFromLevelAck = 23,
            eMT_c2s_ChangeGold,
            eMT_s2c_ChangeGoldAck = 25,
			eMT_s2c_AddLog,
            eMT_c2s_GetAvliableMCList,
            eMT_s2c_GetAvliableMCListAck=28
        };

        public class Msg_s2c_LeaveUnionAck
        {
            public string error;
        }

		public class Msg_s2c_AddLog
        {
			public long logId;
        }

        public class Msg_c2s_ChangeGold
        {
            public bool save;
            public int gold;
        }

        public class Msg_s2c_ChangeGoldAck
        {
            public string error;
            public int now_gold;
        }

        public class Msg_c2s_SendMercenaryToLevel
        {
            public long card_id;
            public int level_id;
            public int pos_index;
        }
        public class Msg_s2c_SendMercenaryToLevelAck
        {
            public string error;
            public MercenaryInfo mc;
        }

        /// <summary>
        /// Identifies the mercenary by level and position only, with no card id.
        /// </summary>
        public class Msg_c2s_CancelMercenaryFromLevel
        {
            public int level_id;
            public int pos_index;
        }
        public class Msg_s2c_CancelMercenaryFromLevelAck
        {
            public string error;
            public MercenaryInfo mc;
        }

        public class Msg_c2s_SetAskInfo
        {
            public string icon;
            public string declaration;
            public int condition;
            public int minLevel;
        }
        public class Msg_s2c_SetAskInfoAck
        {
            public string error;
        }
	
        public class Msg_c2s_SetNotice
        {
            public string notice;
        }
		
		public class Msg_s2c_SyncNotice
        {
            public string error;
        }



        public class Msg_c2s_LevelUp
        {
            public long targetId;
        }
		
	public class Msg_s2c_LevelUpAck
        {
            public string error;
        }

        public class Msg_c2s_LevelDown
        {
            public long targetId;
        }
		
	public class Msg_s2c_LevelDownAck
        {
            public string error;
        }

        public class Msg_c2s_SendMercenary
        {
            public long cardId;
        }

        public class Msg_s2c_SendMercenaryAck
        {
            public string error;
            public MemberInfo mi;
        }

        public class Msg_c2s_RecvMercenary
        {
            public long cardId;
        }
		

        public class Msg_s2c_RecvMercenaryAck
        {
            public string error;
            public MemberInfo mi;
        }

        public class Msg_c2s_AcceptPlayer
        {
            public long playerId;
            public bool accept;
        }


        public class Msg_s2c_AcceptPlayerAck
        {
            public string error;
        }

        public class Msg_s2c_GetAskListAck
        {
            public PlayerInfo[] asks;
        }

        public class Msg_s2c_GetMemberListAck
        {
            public MemberInfo[] members;
        }

         /// <summary>
         /// The if chain and the switch cover different message types, so each listed ack reaches
         /// exactly one handler name. Types listed in neither are handled only by the base call.
         /// </summary>
         public override void ProcessNetMessage(Msg msg)
        {
            base.ProcessNetMessage(msg);
            if (msg.Type == (int)MsgType.eMT_s2c_GetMemberListAck)
            {
			UnityEngine.Debug.Log("成员");
                SendMessage("OnGetUnionMemberAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_GetAskListAck)
            {
                SendMessage("OnGetApplicantAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_AcceptPlayerAck)
            {
                SendMessage("OnAcceptAck", msg);
            }

            if (msg.Type == (int)MsgType.eMT_s2c_SendMercenaryAck)
            {
                SendMessage("OnSendRobotAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_RecvMercenaryAck)
            {
                SendMessage("OnRecvRobotAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_LevelUpAck)
            {
                SendMessage("OnPosUpAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_LevelDownAck)
            {
                SendMessage("OnPosDownAck", msg);
            }
            if (msg.Type == (int)MsgType.eMT_s2c_SetNoticeAck)
            {
                SendMessage("OnSetNoticeAck", msg);
            }

            switch ((MsgType)msg.Type)
            {
                case MsgType.eMT_s2c_SendMercenaryToLevelAck:
                    SendMessage("OnUnionRobotSet18", msg);
				UnityEngine.Debug.Log("SendMercenaryToLevel");
                    break;
                case MsgType.eMT_s2c_CancelMercenaryFromLevelAck:
                    SendMessage("OnUnionRobotUnSet18", msg);
					UnityEngine.Debug.Log("CancelMercenaryFromLevel");
                    break;
                case MsgType.eMT_s2c_ChangeGoldAck:
                    SendMessage("OnUnionChangeGold", msg);
                    break;
				case MsgType.eMT_s2c_AddLog:
				{
                    Msg_s2c_AddLog m = msg.BodyToObject<Msg_s2c_AddLog>();
                    // Log additions are not forwarded: the new log is looked up by id and appended
                    // to logs.
                    logs.Add(ObjectManager.Find<GameArenaLog>(m.logId));
				}
				break;
                case MsgType.eMT_s2c_LeaveUnionAck:
				{
					Msg_s2c_LeaveUnionAck msl= msg.BodyToObject<Msg_s2c_LeaveUnionAck>();
					// A null or empty error means the leave succeeded, so the object is destroyed
					// and Instance cleared before the ack is forwarded. The ack is forwarded on
					// failure too.
					if(string.IsNullOrEmpty(msl.error))
					{
						ObjectManager.DestroyGameObject(this);
						Instance=null;
					}
					SendMessage("OnLeaveUnionAck", msg);
					
				}
				break;
                case MsgType.eMT_s2c_GetAvliableMCListAck:
                    SendMessage("OnGetAvliableMCListAck", msg);
				break;
                case MsgType.eMT_s2c_SetAskInfoAck:
                    SendMessage("OnSetAskInfoAck", msg);
                    break;
            }
        }
}
