/// <summary>
/// Two arrays of config_server rows, recommend and common, both null until they are assigned.
/// </summary>
public class config_server_list
{
    public config_server[] recommend;
    public config_server[] common;
}
