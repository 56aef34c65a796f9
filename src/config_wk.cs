/// <summary>
/// Holds just the string enemys and has no methods.
/// </summary>
public class config_wk
{
    public string enemys;
}
