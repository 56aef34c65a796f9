/*
 * Holds one player's battle and ticket counters, bless level, bless player count and a list of
 * message strings, all saved and loaded by key. It forwards the server's acks for setting the
 * bless level, buying battle tickets and battling to named handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using static Document;

public class GameMirrorSystem : NetObject
{
    public class Msg_c2s_SetBlessLevel
    {
        public int level;
    }

    public class Msg_s2c_SetBlessLevelAck
    {
        public string error;
    }

    public class Msg_s2c_BuyBattleTicketAck
    {
        public string error;
    }

    public class Msg_c2s_Battle
    {
        public long card;
        public long[] group;
    }

    public class Msg_s2c_BattleAck
    {
        public string result;
        public string scene;
    }

    public enum MsgType
    {
        eMT_c2s_SetBlessLevel,
        eMT_s2c_SetBlessLevelAck,

        eMT_c2s_BuyBattleTicket,
        eMT_s2c_BuyBattleTicketAck,

        eMT_c2s_Battle,
        eMT_s2c_BattleAck,
    }

    public int battle_left_count;

    public int buy_ticket_count;

    public int bless_level;

    public int current_bless_player_count;

    public List<string> msg_list = new List<string>();

    /// <summary>
    /// The daily purchase limit comes from the VIP config for the owner's current vipLevel, so
    /// Owner must already be set, which happens on load.
    /// </summary>
    public int max_buy_battle_ticket_count()
    {
        return DataSet.GetVip(Owner.vipLevel).buy_mirror_level_count_everyday;
    }
    
    public GamePlayer Owner;
    
    public override int GetClassType()
    {
        return ClassType.GameMirrorSystem;
    }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        // The base class serializes first on the same node, then this class adds its own keys.
        base.OnSerialize(load, owner, node);

        if (load)
        {
            Owner = (GamePlayer)owner.ResolveLinkID(node.get("owner", (long)0));
            battle_left_count = node.get("battle_left_count", battle_left_count);
            buy_ticket_count = node.get("buy_ticket_count", buy_ticket_count);
            current_bless_player_count = node.get("current_bless_player_count", current_bless_player_count);
            bless_level = node.get("bless_level", bless_level);
            // msg_list is cleared before AddRange so a reload replaces the messages instead of
            // appending. A missing key gives an empty array.
            msg_list.Clear();
            string[] msg = node.get("msg", new string[] { });
            msg_list.AddRange(msg);
        }
        else
        {
            node.put("owner", owner.SaveLinkID(Owner));
            node.put("battle_left_count", battle_left_count);
            node.put("buy_ticket_count", buy_ticket_count);
            node.put("current_bless_player_count", current_bless_player_count);
            node.put("bless_level", bless_level);
            node.put("msg", msg_list.ToArray());
        }
    }

    public override void ProcessNetMessage(Msg msg)
    {
        // The base handler sees every message before the three acks are forwarded; other types
        // stop after the base call.
        base.ProcessNetMessage(msg);

        switch ((GameMirrorSystem.MsgType)msg.Type)
        {
            case GameMirrorSystem.MsgType.eMT_s2c_SetBlessLevelAck:
                {
                    SendMessage("SetBlessGradeAck", msg);
                    break;
                }
            case GameMirrorSystem.MsgType.eMT_s2c_BuyBattleTicketAck:
                {
                    SendMessage("BuySuperMirrorCountAck", msg);
                    break;
                }
            case GameMirrorSystem.MsgType.eMT_s2c_BattleAck:
                {
                    SendMessage("SuperMirrorFightAck", msg);
                    break;
                }
        }
    }


}
