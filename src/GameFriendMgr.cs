/*
 * Keeps four friend-related lists of Friend entries (myfriends, asks, blacks and ask_others) in
 * step with the server. On load it links itself to its owning GamePlayer and requests all four
 * lists. Each list ack then replaces its list wholesale. Afterwards, single add and remove pushes
 * patch the lists in place, matched by player id. Acks for user actions such as remove, black,
 * bless, ask, accept and cancel change no list here and are only forwarded by handler name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameFriendMgr : NetObject
{
    public GamePlayer Owner;
    
    public List<Friend> myfriends;

    public List<Friend> asks;

    public List<Friend> blacks;

    /// <summary>
    /// Filled by the GetAskOtherList ack and patched by the AddAskOther and RemoveAskOther pushes.
    /// asks, blacks and myfriends follow the same pattern with their own messages.
    /// </summary>
    public List<Friend> ask_others;

    public class Friend
    {
        public bool blessed;

        public PlayerInfo player;

        public CardInfo[] cards;

        public int level;

        /// <summary>
        /// Sums the fc of every non-null card. A null cards array, or one holding only nulls, gives
        /// 0; for example, cards with fc 1200, null and 800 give 2000.
        /// </summary>
        public int fc()
        {
            int fc = 0;
            if (cards == null)
            {
                return 0;
            }
            for (int i = 0; i < cards.Length; i++)
            {
                if (cards[i] != null)
                {
                    fc += cards[i].fc;
                }
            }

            return fc;
        }
    }

    public class Msg_s2c_GetPlayerInfoList
    {
        public Friend[] pi;
    }
    
    public class Msg_c2s_AcceptPlayer
    {
        public long player_id;
        public bool accept;
    }
    
    public class Msg_c2s_Request
    {
        public long player_id;
    }
    
    public class Msg_s2c_Ack
    {
        public string error;
    }

    public class Msg_s2c_Add
    {
        public Friend pi;
    }

    public class Msg_s2c_Remove
    {
        public long id;
    }

    /// <summary>
    /// Implicit ordinals from 0 are what msg.Type is cast against, so entries must keep their
    /// order. Most c2s requests sit directly before their s2c ack.
    /// </summary>
    public enum MsgType
    {
        eMT_c2s_Remove,
        eMT_s2c_RemoveAck,

        eMT_c2s_Black,
        eMT_s2c_BlackAck,
        
        eMT_c2s_Bless,
        eMT_s2c_BlessAck,
        
        eMT_c2s_Ask,
        eMT_s2c_AskAck,
        
        eMT_c2s_Accept,
        eMT_s2c_AcceptAck,
        
        eMT_c2s_CancelAsk,
        eMT_s2c_CancelAskAck,
        
        eMT_c2s_GetFriendList,
        eMT_s2c_GetFriendListAck,
        
        eMT_c2s_GetAskList,
        eMT_s2c_GetAskListAck,
        
        eMT_c2s_GetBlackList,
        eMT_s2c_GetBlackListAck,
        
        eMT_c2s_GetAskOtherList,
        eMT_s2c_GetAskOtherListAck,

        eMT_s2c_AddFriend,
        eMT_s2c_RemoveFriend,

        eMT_s2c_AddAsk,
        eMT_s2c_RemoveAsk,

        eMT_s2c_AddBlack,
        eMT_s2c_RemoveBlack,

        eMT_s2c_AddAskOther,
        eMT_s2c_RemoveAskOther,

        eMT_c2s_BlessAllFriends,
        eMT_s2c_BlessAllFriendsAck,
    }

    public enum MessageID
    {
        /// <summary>
        /// Gives the request message the same number as eMT_c2s_Ask.
        /// </summary>
        c2s_Request = MsgType.eMT_c2s_Ask,
    }

    /// <summary>
    /// All four lists exist from construction, so a push that arrives before any list ack adds to
    /// an empty list instead of failing on null.
    /// </summary>
    public GameFriendMgr()
    {
        myfriends = new List<Friend>();
        asks = new List<Friend>();
        blacks = new List<Friend>();
        ask_others = new List<Friend>();
    }

    public override int GetClassType()
    {
        return ClassType.GameFriendMgr;
    }

    /// <summary>
    /// Read from world config each call rather than stored on this object.
    /// </summary>
    public int max_friends()
    {
        return DataSet.world.player_max_friends;
    }
    public override void OnSerialize(bool load, Serialize s, Document.SNode node)
    {
        if (load)
        {
            // The back link Owner.Friend lets the player reach this manager. Owner must resolve to
            // an object, or this assignment throws.
            Owner = (GamePlayer)s.ResolveLinkID(node.get("Owner", (long)0));
            Owner.Friend = this;
            // Loading sends the four list requests, addressed to this object by GetID(). The
            // replies come back through the Get*ListAck cases below.
            Client.Instance.SendMessage(GetID(), (int)GameFriendMgr.MsgType.eMT_c2s_GetAskList, null);

            Client.Instance.SendMessage(GetID(), (int)GameFriendMgr.MsgType.eMT_c2s_GetFriendList, null);


            Client.Instance.SendMessage(GetID(), (int)GameFriendMgr.MsgType.eMT_c2s_GetBlackList, null);

            Client.Instance.SendMessage(GetID(), (int)GameFriendMgr.MsgType.eMT_c2s_GetAskOtherList, null);

        }
        else
        {
            // Only the owner link is saved; the lists are requested from the server again on every
            // load.
            node.put("Owner", s.SaveLinkID(Owner));
        }
    }

    public override void ProcessNetMessage(Msg msg)
    {
        base.ProcessNetMessage(msg);

        switch ((GameFriendMgr.MsgType)msg.Type)
        {
            case GameFriendMgr.MsgType.eMT_s2c_AddFriend:
                {
                        var body = msg.BodyToObject< GameFriendMgr.Msg_s2c_Add>();
                        // AddFriend is the only add that checks for an existing entry: a friend
                        // with the same player id is replaced in place, and otherwise the entry is
                        // appended. The other add cases append directly.
                        var index = myfriends.FindIndex(f => f.player.id == body.pi.player.id);
                        if (index != -1)
                        {
                            myfriends[index] = body.pi;
                        }
                        else
                        {
                            myfriends.Add(body.pi);
                        }
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_RemoveFriend:
                {
                        var body = msg.BodyToObject< GameFriendMgr.Msg_s2c_Remove>();
                        // Find returns null when no entry matches, and List.Remove(null) then
                        // finds nothing, so an unknown id leaves the list as it was.
                        myfriends.Remove(myfriends.Find(f => f.player.id == body.id));
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_AddAsk:
                {
                        var body= msg.BodyToObject< GameFriendMgr.Msg_s2c_Add>();
                        asks.Add(body.pi);
                        break;
                }
                
            case GameFriendMgr.MsgType.eMT_s2c_RemoveAsk:
                {
                        var body= msg.BodyToObject< GameFriendMgr.Msg_s2c_Remove>();
                        asks.Remove(asks.Find(f => f.player.id == body.id));
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_AddBlack:
                {
                        var body= msg.BodyToObject< GameFriendMgr.Msg_s2c_Add>();
                        blacks.Add(body.pi);
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_RemoveBlack:
                {
                        var body = msg.BodyToObject< GameFriendMgr.Msg_s2c_Remove>();
                        blacks.Remove(blacks.Find(f => f.player.id == body.id));
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_AddAskOther:
                {
                        var body = msg.BodyToObject< GameFriendMgr.Msg_s2c_Add>();
                        ask_others.Add(body.pi);
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther:
                {
                        var body = msg.BodyToObject< GameFriendMgr.Msg_s2c_Remove>();
                        ask_others.Remove(ask_others.Find(f => f.player.id == body.id));
                }
                break;
            case GameFriendMgr.MsgType.eMT_s2c_GetAskListAck:
                {
                        GameFriendMgr.Msg_s2c_GetPlayerInfoList PI = msg.BodyToObject< GameFriendMgr.Msg_s2c_GetPlayerInfoList>();
                        // A list ack replaces the whole list with Clear then AddRange, so pi must
                        // be non-null or AddRange throws.
                        asks.Clear();
                        asks.AddRange(PI.pi);
                        break;
                    }
            case GameFriendMgr.MsgType.eMT_s2c_GetFriendListAck:
                {
                        GameFriendMgr.Msg_s2c_GetPlayerInfoList PI = msg.BodyToObject< GameFriendMgr.Msg_s2c_GetPlayerInfoList>();
                        myfriends.Clear();
                        myfriends.AddRange(PI.pi);
                    
                        break;
                    }
            case GameFriendMgr.MsgType.eMT_s2c_GetAskOtherListAck:
                {
                        GameFriendMgr.Msg_s2c_GetPlayerInfoList PI = msg.BodyToObject< GameFriendMgr.Msg_s2c_GetPlayerInfoList>();
                        ask_others.Clear();
                        ask_others.AddRange(PI.pi);
                    break;
                    }
            case GameFriendMgr.MsgType.eMT_s2c_GetBlackListAck:
                {
                        GameFriendMgr.Msg_s2c_GetPlayerInfoList PI = msg.BodyToObject< GameFriendMgr.Msg_s2c_GetPlayerInfoList>();
                        blacks.Clear();
                        blacks.AddRange(PI.pi);
                    break;
                    }
            case GameFriendMgr.MsgType.eMT_s2c_RemoveAck:
                {
                   
                    // Action acks leave the lists untouched and only pass msg to the named
                    // handler.
                    SendMessage("OnDeleteAck", msg);
                    break;
                }
            case GameFriendMgr.MsgType.eMT_s2c_BlackAck:
                {
                    SendMessage("OnBlackAck", msg);
                    break;
                }
            case GameFriendMgr.MsgType.eMT_s2c_BlessAck:
                {
                  
                    SendMessage("OnBlessAck", msg);
                    break;
                }

            case GameFriendMgr.MsgType.eMT_s2c_AskAck:
                {
                    
                    
                    SendMessage("OnAskAck", msg);
                    break;
                }
           
            case GameFriendMgr.MsgType.eMT_s2c_AcceptAck:
                {
                    SendMessage("OnAcceptFriAck", msg);
                    break;
                }
            case GameFriendMgr.MsgType.eMT_s2c_CancelAskAck:
                {
                   
                    SendMessage("OnCancelAskAck", msg);
                    break;
                }
            case GameFriendMgr.MsgType.eMT_s2c_BlessAllFriendsAck:
                {

                    SendMessage("OnBlessAllFriendsAck", msg);
                    break;
                }
        }
    }

   
}
