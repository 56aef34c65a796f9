/*
 * Holds the mail list for one GamePlayer and keeps it current from server pushes, telling optional
 * delegates about added, removed and read mails. On load, mails are resolved from their saved link
 * ids in saved order. At run time, each mail is found in ObjectManager by the id in its message.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameMailBox : NetObject
{
	public GamePlayer Owner;
	
	public List<GameMail> mails;

    public delegateMailInfo onAddMail;
    
    public delegateMailInfo onRemoveMail;
    
    public delegateMailInfo onReadMail;

    public class Msg_s2c_AddMail
    {
        public long id;
    }
    
    public class Msg_s2c_RemoveMail
    {
        public long id;
    }
    
    public class Msg_c2s_ReadMail
    {
        public long id;
    }
    
    public class Msg_s2c_ReadMailAck
    {
        public long id;
		public string error;
    }
    
	public enum MsgType
	{
        eMT_s2c_AddMail,
        eMT_s2c_RemoveMail,
        
		eMT_c2s_ReadMail,
		eMT_s2c_ReadMailAck,
	}
	
	public GameMailBox()
	{
		mails = new List<GameMail>();
	}
	
    public override int GetClassType()
    {
        return ClassType.GameMailBox;
    }

	public override void OnSerialize (bool load, Serialize s, Document.SNode node)
	{
		if (load)
		{
			Owner = (GamePlayer)s.ResolveLinkID(node.get("owner", (long)0));
			long[] mailindex = node.get("mails", new long[]{});
			mails.Clear();
			for (int i = 0; i < mailindex.Length; ++i)
			{
				mails.Add((GameMail)s.ResolveLinkID(mailindex[i]));
			}
		}
		else
		{
            node.put("owner", s.SaveLinkID(Owner));
            long[] mailindex = new long[mails.Count];
            int ii = 0;
            foreach (GameMail m in mails) 
            {
                // Link ids are written in list order, so the front-first order built by AddMail
                // survives a save and load.
                mailindex[ii++] = s.SaveLinkID(m);
            }
            node.put("mails", mailindex);
		}
	}
	
    public delegate void delegateMailInfo(GameMail mail);

	public override void ProcessNetMessage(Msg msg)
	{
		switch ((MsgType)msg.Type)
		{
		    case MsgType.eMT_s2c_AddMail:
		    {
                Msg_s2c_AddMail m = msg.BodyToObject<Msg_s2c_AddMail>();
                GameMail mm = ObjectManager.Find<GameMail>(m.id);
                // New mail goes to the front, so the list reads newest first; for example, [B, A]
                // plus C becomes [C, B, A].
                mails.Insert(0, mm);
                if (onAddMail != null)
                {
                    onAddMail(mm);
                }
        	    break;
            }
		    case MsgType.eMT_s2c_RemoveMail:
		    {
                Msg_s2c_RemoveMail m = msg.BodyToObject<Msg_s2c_RemoveMail>();
                GameMail mm = ObjectManager.Find<GameMail>(m.id);
                // If the mail is not in the list, Remove leaves it unchanged, but onRemoveMail
                // still runs with the looked-up object.
                mails.Remove(mm);
                if (onRemoveMail != null)
                {
                    onRemoveMail(mm);
                }
        	    break;
            }
		    case MsgType.eMT_s2c_ReadMailAck:
		    {
                // A failed read shows its error; the callback gets only a mail that was read.
                Msg_s2c_ReadMailAck m = msg.BodyToObject<Msg_s2c_ReadMailAck>();
                if (!string.IsNullOrEmpty(m.error))
                {
                    // The waiting indicator is hidden before the dialog opens. The dialog shows
                    // the text DataSet returns for the error key.
                    Engine.HideWaitingUI();
                    UIDialog.Open(DataSet.GetErrorString(m.error));
                    break;
                }
                // The mail is looked up by the id carried in the ack.
                GameMail mm = ObjectManager.Find<GameMail>(m.id);
                if (onReadMail != null)
                {
                    onReadMail(mm);
                }
        	    break;
            }
		    default:
			    base.ProcessNetMessage(msg);
			    break;
        }
    }
}
