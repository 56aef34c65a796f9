/// <summary>
/// Pairs a string id with three string fields for its text in three languages; plain data only.
/// </summary>
public class config_localization
{
    public string id;
    public string simplified_chinese;
    public string traditional_chinese;
    public string english;
}
