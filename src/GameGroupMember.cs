/*
 * Holds one member's group and player links, display data and a state value read from the save
 * node, and sets state to 1 on the sync push.
 */
using UnityEngine;
using System;

public class GameGroupMember : NetObject
{
    public GameGroup group;
    public GamePlayer player;
	public string name;
	public string icon;
	public int level;
    public int time;
    public int battlePower;
    public int state;

    public enum MsgType
    {
        eMT_s2c_SyncState, // 每人的准确状态, 战斗开始时
    }
    
	public override int GetClassType ()
	{
        return ClassType.GameGroupMember;
	}
	
    public override void OnSerialize (bool load, Serialize s, Document.SNode node)
    {
    	if (load)
    	{
        	group = (GameGroup)s.ResolveLinkID(node.get("group", (long)0));
			player = (GamePlayer)s.ResolveLinkID(node.get("player", (long)0));
			// name and icon fall back to an empty string when absent, while the numeric fields
			// keep their current value.
			name = node.get("name", string.Empty);
			level = node.get("level", level);
			icon = node.get("icon", string.Empty);
            time = node.get("time", time);
            battlePower = node.get("battlePower", battlePower);
            state = node.get("state", state);
    	}
    }

    public override void ProcessNetMessage(Msg msg)
    {
        switch ((GameGroupMember.MsgType)msg.Type)
        {
            case MsgType.eMT_s2c_SyncState:
                state = 1;
                break;
            default:
                base.ProcessNetMessage(msg);
                break;
        }
    }
}
