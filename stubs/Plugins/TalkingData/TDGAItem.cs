// Stand-in for TalkingData's TDGAItem: purchase analytics, dropped.
public class TDGAItem
{
    public static void OnPurchase(string item, int itemNumber, double priceInVirtualCurrency)
    {
    }
}
