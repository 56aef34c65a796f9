/// <summary>
/// Plain data with no behaviour: the ints id, in_it and type_limit, plus four string fields.
/// </summary>
public class config_activity
{
    public int id;
    public string name;
    public string time_desc;
    public string reward_desc;
    public string picture;
    public int in_it;
    public int type_limit;
}
