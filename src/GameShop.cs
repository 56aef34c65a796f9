/*
 * Holds a shop's state (type, goods, sold flags, today's refresh count and owning player) and
 * keeps it in step with the server. OnSerialize writes and restores these fields under fixed keys,
 * storing the owner as a link id. ProcessNetMessage marks slots sold from successful purchase acks
 * and passes buy and refresh acks on under handler names. GetRefreshMoney prices the next refresh
 * from the refresh count.
 */
using UnityEngine;

public class GameShop : NetObject {
	
	public int type;
	public int[] goods;
	public bool[] sold;
        public int refreshCountToDay;
	public GamePlayer Owner;
	public GameShop() {
     

	}
	
	

	public override int GetClassType()
	{
		return (int)CLASSTYPE.CT_GAMESHOP;
	}
		
	public override void OnSerialize(bool load, Serialize s, Document.SNode node)
        {
            if (load)
            {
                // Owner is stored as a serializer link id, not nested; the as cast yields null if
                // the resolved object is not a GamePlayer. The other fields keep their current
                // values when a key is absent.
                Owner = s.ResolveLinkID(node.get("Owner", (long)0)) as GamePlayer;
				type = node.get<int>("type", type);
				goods = node.get<int[]>("goods", goods);
				sold = node.get<bool[]>("sold", sold);
                refreshCountToDay = node.get<int>("refreshCountToDay", refreshCountToDay);
            }
            else
            {
                node.put("Owner", s.SaveLinkID(Owner));
				node.put("type", type);
				node.put("goods", goods);
				node.put("sold", sold);
                node.put("refreshCountToDay", refreshCountToDay);
            }
        }
	public override void ProcessNetMessage(Msg msg)
        {
			base.ProcessNetMessage(msg);	
			switch((MsgType)msg.Type)
			{
				case MsgType.eMT_s2c_BuyItemAck:
				{
					Msg_c2s_BuyItemAck ack=msg.BodyToObject<Msg_c2s_BuyItemAck>();
					// Only a result of 1 marks the slot sold; the ack goes on to OnBuyAck whatever
					// the result.
					if(ack.result==1)
					{
						sold[ack.index]=true;
					}
					SendMessage("OnBuyAck",msg);
					break;
				}
				case MsgType.eMT_s2c_RefreshShopAck:
				{
					SendMessage("OnFreshAck",msg);
					break;
				}
			}			
        }

        /// <summary>
        /// Price rises with the day's refresh count: counts 0 and 1 cost 50, counts 2 and 3 cost
        /// 100, and 4 or more cost 200.
        /// </summary>
        public int GetRefreshMoney()
        {
            int[] money = { 50, 50, 100, 100 };
            if (refreshCountToDay < money.Length)
            {
                return money[refreshCountToDay];
            }
            else
            {
                return 200;
            }
        }


        public enum MsgType
        {
            eMT_c2s_BuyItem = 0,
            eMT_s2c_BuyItemAck,
            eMT_c2s_RefreshShop,
            eMT_s2c_RefreshShopAck
        };

        public enum MessageID
        {
            c2s_BuyItem = MsgType.eMT_c2s_BuyItem,
        }

        public class Msg_c2s_BuyItem
        {
            public int index;
        }
		
		public class Msg_c2s_BuyItemAck
        {
            public int index;
            public int result;
            public string error;
        }
		public class Msg_c2s_RefreshShopAck
        {
           	public int result;
            public string error;
        }
}
