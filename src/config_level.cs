/// <summary>
/// Plain data: ints for id, chapter, section, difficulty, open and power, and strings for the name,
/// enemy groups, bgs and staticMap.
/// </summary>
public class config_level
{
    public int id;
    public string name;
    public int chapter;
    public int section;
    public int difficulty;
    public int open;
    public int power;
    public string enemyGroup1;
    public string enemyGroup2;
    public string bgs;
    public string staticMap;
}
