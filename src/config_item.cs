/// <summary>
/// Plain data for an item: text fields, int flags and price, arg1 and arg2, and three item and num
/// pairs. Ttype.EQUIP exposes ItemType.eIT_Equip as an int constant so it can be compared with
/// type.
/// </summary>
public class config_item
{
    public static class Ttype
    {
        public const int EQUIP = (int)ItemType.eIT_Equip;
    }

    public int id;
    public string name;
    public string description;
    public string icon;
    public int type;
    public string type_string;
    public int quality;
    public int price;
    public int canUse;
    public int canSell;
    public int arg1;
    public int arg2;
    public int canCompound;
    public int item1;
    public int num1;
    public int item2;
    public int num2;
    public int item3;
    public int num3;
}
