/// <summary>
/// Plain data: id, name, ip, port, state, two connection counts, version and test; no methods.
/// </summary>
public class config_server
{
    public int id;
    public string name;
    public string ip;
    public int port;
    public int state;
    public int connections;
    public int maxconnections;
    public string version;
    public int test;
}
