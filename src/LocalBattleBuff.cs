/// <summary>
/// An entry of config_world.local_battle_buff: what a map buff tile of type tablenum gives. type
/// is "atk", "def1", "def2" or "hp"; turn 0 is a lasting bonus, turn 1 is given at each turn start.
/// </summary>
public class LocalBattleBuff
{
    public int tablenum;
    public int turn;
    public string type;
    public float value;
}
