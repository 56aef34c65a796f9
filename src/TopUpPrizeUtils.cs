/// <summary>
/// The top-up dispatcher: pays an order through the channel SDK and, once the channel reports it
/// paid, places the order with the game server, which delivers its diamonds.
/// </summary>
public class TopUpPrizeUtils
{
    public static int overTimeCount;

    /// <summary>
    /// The order being paid.
    /// </summary>
    public int buying_order_id;

    public void TopUpprizeHuiDiao(int orderId)
    {
        buying_order_id = orderId;
        SDK.Pay(orderId);
    }

    public void PlaceOrder()
    {
        GameWorld.Msg_c2s_PlaceOrder msg = new GameWorld.Msg_c2s_PlaceOrder();
        msg.order_id = buying_order_id;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_PlaceOrder, msg);
        Engine.ShowWaitingUI();
    }
}
