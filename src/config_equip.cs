/// <summary>
/// Plain data, all public ints: level, star and slot, then the *Plus bonuses, movement, three
/// *_recover values and slot1 to slot5.
/// </summary>
public class config_equip
{
    public int level;
    public int star;
    public int slot;
    public int suit_id;
    public int kn;
    public int maxhpPlus;
    public int atkPlus;
    public int enPlus;
    public int hitPlus;
    public int evaPlus;
    public int criticalPlus;
    public int pdefPlus;
    public int mdefPlus;
    public int movement;
    public int hp_recover;
    public int en_recover;
    public int rage_recover;
    public int slot1;
    public int slot2;
    public int slot3;
    public int slot4;
    public int slot5;
}
