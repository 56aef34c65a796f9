/*
 * Holds one mail's sender, title, text, date, keep time, state, four currency amounts and attached
 * items, with a link back to its mailbox. All of these are read or written through OnSerialize.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameMail : NetObject
{
	public GameMailBox Box;
	
	public string from;
	
	public string title;
	
	public string text;
	
	public string date;
	
	public long keepTime;

	public int state;

    public class MailItem
    {
        public int id;
        public int count;
    }

    public static int MAX_ITEM = 4;

    public int gold;
    public int diamond;
    public int arena_money;
    public int union_money;

    public List<MailItem> items;

    public GameMail()
    {
        items = new List<MailItem>();
    }
    
    public override int GetClassType()
    {
        return ClassType.GameMail;
    }
    
	public override void OnSerialize (bool load, Serialize s, Document.SNode node)
	{
		if (load)
		{
			Box = (GameMailBox)s.ResolveLinkID(node.get("box", (long)0));
			from = node.get("from", from);
			title = node.get("title", title);
			text = node.get("text", text);
			date = node.get("date", date);
			// keepTime is stored under the key deleteTime in both directions.
			keepTime = node.get("deleteTime", keepTime);
			state = node.get("state", state);

            gold = node.get("gold", gold);
            diamond = node.get("diamond", diamond);
            arena_money = node.get("arena_money", arena_money);
            union_money = node.get("union_money", union_money);

            // Items are child nodes with id and count, and a missing value reads as 0. The list is
            // rebuilt from scratch on each load.
            var ii = node.getChildren("items");
            items.Clear();
            for (int i = 0; i < ii.Length; ++i)
            {
                MailItem v = new MailItem();
                v.id = ii[i].get("id", 0);
                v.count = ii[i].get("count", 0);
                items.Add(v);
            }
		}
		else
		{
			node.put("box",s.SaveLinkID(Box));
			node.put("from", from);
			node.put("title", title);
			node.put("text", text);
			node.put("date", date);
			node.put("deleteTime", keepTime);
			node.put("state", state);

            node.put("gold", gold);
            node.put("diamond", diamond);
            node.put("arena_money", arena_money);
            node.put("union_money", union_money);

            // One child is written per item, so the saved count always matches items.Count.
            var ii = node.putChildren("items", items.Count);
            for (int i = 0; i < ii.Length; ++i)
            {
                MailItem v = items[i];
                ii[i].put("id", v.id);
                ii[i].put("count", v.count);
            }
		}
	}
}
