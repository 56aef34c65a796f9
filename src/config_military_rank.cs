/// <summary>
/// Three public strings, name, icon and jinsheng_item, and no methods.
/// </summary>
public class config_military_rank
{
    public string name;
    public string icon;
    public string jinsheng_item;
}
