/*
 * Tracks a group of GameGroupMember objects for a level, plus a state value, and keeps the member
 * list in step with server pushes. Members are saved as link ids. When the server announces a join
 * or leave, the member is looked up in ObjectManager by id and optional callbacks are told. The
 * group owns its members and destroys them when it is destroyed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameGroup : NetObject
{
    public List<GameGroupMember> members;

	public int levelId;

	public int state;

    public class Msg_s2c_AddMember
    {
        public long id;
    }
    
    public class Msg_s2c_RemoveMember
    {
        public long id;
    }
    
    public enum MsgType
    {
        eMT_s2c_AddMember,
        eMT_s2c_RemoveMember,
        
        eMT_c2s_LeaveGroup,
        eMT_c2s_Ready, // 准备战斗
        eMT_s2c_SyncState, // 同步所有状态, 战斗开始时
    }

    public override int GetClassType()
    {
        return ClassType.GameGroup;
    }

    public GameGroup()
    {
        members = new List<GameGroupMember>();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Every member still in the list is destroyed with the group.
        foreach (GameGroupMember m in members)
        {
            ObjectManager.DestroyGameObject(m);
        }
    }

	public override void OnSerialize (bool load, Serialize s, Document.SNode node)
	{
        if (load)
        {
            levelId = node.get("levelId", levelId);
            // A missing members key gives an empty array, so the list stays empty after Clear.
            long[] memb = node.get("members", new long[]{});
            members.Clear();
            for (int i = 0; i < memb.Length; ++i)
            {
                members.Add((GameGroupMember)s.ResolveLinkID(memb[i]));
            }
            state = node.get("state", state);
        }
        else
        {
            node.put("levelId", levelId);
            long[] memb = new long[members.Count];
            for (int i = 0; i < memb.Length; ++i)
            {
                memb[i] = s.SaveLinkID(members[i]);
            }
            node.put("members", memb);
            node.put("state", state);
        }
	}

    public delegate void delegateOnAddMember(GameGroupMember member);
    public delegate void delegateOnRemoveMember(GameGroupMember member);
    public delegateOnAddMember onAddMember = null;
    public delegateOnRemoveMember onRemoveMember = null;

    public override void ProcessNetMessage(Msg msg)
    {
        switch ((GameGroup.MsgType)msg.Type)
        {
            case MsgType.eMT_s2c_AddMember:
            {
                Msg_s2c_AddMember m = msg.BodyToObject<Msg_s2c_AddMember>();
                // The member is found by id, so it must already be registered in ObjectManager
                // when this push arrives. onAddMember runs only after the list is updated.
                members.Add(ObjectManager.Find<GameGroupMember>(m.id));
                if (onAddMember != null)
                {
                    onAddMember(ObjectManager.Find<GameGroupMember>(m.id));
                }
                break;
            }
            case MsgType.eMT_s2c_RemoveMember:
            {
                Msg_s2c_RemoveMember m = msg.BodyToObject<Msg_s2c_RemoveMember>();
                // The list is updated before onRemoveMember runs, so the callback sees the group
                // without this member.
                members.Remove(ObjectManager.Find<GameGroupMember>(m.id));
                if (onRemoveMember != null)
                {
                    onRemoveMember(ObjectManager.Find<GameGroupMember>(m.id));
                }
                break;
            }

			case MsgType.eMT_s2c_SyncState:
			{
				state = 1;
				break;
			}
            default:
                // Only types not handled above reach the base handler.
                base.ProcessNetMessage(msg);
                break;
        }
    }
}
