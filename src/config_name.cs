/// <summary>
/// Three public strings, fn, manName0 and maleName0, with no methods.
/// </summary>
public class config_name
{
    public string fn;
    public string manName0;
    public string maleName0;
}
