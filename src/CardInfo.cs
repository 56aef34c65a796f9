/// <summary>
/// Plain data for one card: its ID, base ID, star, level and fc value.
/// </summary>
public class CardInfo
{
    public long id;

    public int baseId;

    public int star;

    public int level;

    public int fc;
}
