/// <summary>
/// An int id with the strings name and url; plain data only.
/// </summary>
public class config_platform
{
    public int id;
    public string name;
    public string url;
}
