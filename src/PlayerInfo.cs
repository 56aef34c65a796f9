/// <summary>
/// Plain data holder that pairs a player's id with a name.
/// </summary>
public class PlayerInfo
{
    public long id;
    public string name;
}
