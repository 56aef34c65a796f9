/// <summary>
/// Plain data with no methods: three int fields plus the strings enemyGroup and bgs.
/// </summary>
public class config_activity_level
{
    public int id;
    public int activityId;
    public int level;
    public string enemyGroup;
    public string bgs;
}
