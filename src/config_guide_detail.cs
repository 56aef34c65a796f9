/// <summary>
/// Holds one public string, text, and no behaviour.
/// </summary>
public class config_guide_detail
{
    public string text;
}
