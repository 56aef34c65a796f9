/// <summary>
/// Plain data: the ints id and level and the strings playerStart and bgs; no methods.
/// </summary>
public class config_defense
{
    public int id;
    public int level;
    public string playerStart;
    public string bgs;
}
