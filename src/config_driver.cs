/// <summary>
/// Plain data: id, name, icon and isSuper, then skill1 to skill3, hd1, hd2 and four more int
/// fields.
/// </summary>
public class config_driver
{
    public int id;
    public string name;
    public string icon;
    public int isSuper;
    public int skill1;
    public int skill2;
    public int skill3;
    public int hd1;
    public int hd2;
    public int tupoId;
    public int tupoItem;
    public int tupoItemNum;
    public int maxJinShenglv;
}
