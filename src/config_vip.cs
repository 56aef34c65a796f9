/// <summary>
/// Five ints: diamond and four buy_*_count_everyday counts.
/// </summary>
public class config_vip
{
    public int diamond;
    public int buy_gold_count_everyday;
    public int buy_power_count_everyday;
    public int buy_activity_count_everyday;
    public int buy_mirror_level_count_everyday;
}
