/// <summary>
/// Holds the three ints prob_item_1 to prob_item_3 and nothing else.
/// </summary>
public class config_mirror_level
{
    public int prob_item_1;
    public int prob_item_2;
    public int prob_item_3;
}
