using UnityEngine;

/// <summary>
/// The box a dead enemy leaves on the ground for each item it drops.
/// </summary>
public class DropBox : MonoBehaviour
{
    public static DropBox Create()
    {
        GameObject prefab = battle.BattleResourceCache.LoadResource<GameObject>("DropBox");
        return ((GameObject)Instantiate(prefab)).GetComponent<DropBox>();
    }

    public void Init(int itemId, Vector3 pos)
    {
        transform.position = pos;
    }
}
