/// <summary>
/// An int type and four int part fields; plain data.
/// </summary>
public class config_suit
{
    public int type;
    public int part1;
    public int part2;
    public int part3;
    public int part4;
}
