/// <summary>
/// Plain data: five public int fields, exp through maxYs, and no methods.
/// </summary>
public class config_commander
{
    public int exp;
    public int maxPower;
    public int addPower;
    public int maxCard;
    public int maxYs;
}
