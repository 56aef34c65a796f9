/// <summary>
/// Holds only the int field group; there are no methods.
/// </summary>
public class config_drop
{
    public int group;
}
