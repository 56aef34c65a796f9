public class TopUpPrizeUtils
{
    public static int overTimeCount;

    public void TopUpprizeHuiDiao(int orderId)
    {
        SDK.Pay(orderId);
    }
}
