/// <summary>
/// Holds a single public int, type1, and has no behaviour.
/// </summary>
public class config_cardexp
{
    public int type1;
}
