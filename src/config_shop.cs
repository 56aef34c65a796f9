/// <summary>
/// Three ints; UIVipShopPanel looks up the item by itemId and passes diamond and number on to its
/// rows.
/// </summary>
public class config_shop
{
    public int itemId;
    public int number;
    public int diamond;
}
