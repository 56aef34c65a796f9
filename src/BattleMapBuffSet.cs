using UnityEngine;

/// <summary>
/// A buff tile of the battle map, on cell (x, y). It joins GameMap.objlist, and index is its place
/// there; type picks its entries in config_world.local_battle_buff. GameBattler opens and closes
/// it (state 1 / 0) as units step on and off.
/// </summary>
public class BattleMapBuffSet : MonoBehaviour
{
    public static BattleMapBuffSet Instance;

    public int x;
    public int y;
    public int type;
    public int index;
    public int state;
    public bool set_on;
    public Animation animation_control;

    void Awake()
    {
        Instance = this;
        index = GameMap.objlist.Count;
        GameMap.objlist.Add(this);
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
