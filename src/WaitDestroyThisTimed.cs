using UnityEngine;

/// <summary>
/// A multi-target effect: GameMap.PlayFx stretches its board parts to reach the target; it is
/// destroyed as DestroyThisTimed is.
/// </summary>
public class WaitDestroyThisTimed : DestroyThisTimed
{
    public GameObject[] board;
}
