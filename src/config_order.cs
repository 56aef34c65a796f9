/// <summary>
/// Plain data: an id, four display strings, cost and itemNum, the string ios_id and two further int
/// ids.
/// </summary>
public class config_order
{
    public int id;
    public string title;
    public string description;
    public string numdescription;
    public string icon;
    public int cost;
    public int itemNum;
    public string ios_id;
    public int lenovoId;
    public int chongchongId;
}
