/// <summary>
/// Plain data: an int defId and a string enemy, and nothing else.
/// </summary>
public class config_def_level
{
    public int defId;
    public string enemy;
}
