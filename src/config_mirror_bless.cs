/// <summary>
/// Plain data: two ints, diamond and bless_player_count, and three float fields.
/// </summary>
public class config_mirror_bless
{
    public int diamond;
    public int bless_player_count;
    public float bonuses;
    public float unit_bonuses;
    public float drop_rate;
}
