/// <summary>
/// Plain data: an id, a description, a target card and star, three card and star pairs, and a gold
/// amount.
/// </summary>
public class config_super_evolution
{
    public int id;
    public string description;
    public int card_target;
    public int star_target;
    public int card1;
    public int star1;
    public int card2;
    public int star2;
    public int card3;
    public int star3;
    public int gold;
}
