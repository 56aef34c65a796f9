using UnityEngine;

/// <summary>
/// A multi-target effect: GameMap.PlayFx stretches its board parts to reach the target, and the
/// effect destroys itself once time seconds have passed.
/// </summary>
public class WaitDestroyThisTimed : MonoBehaviour
{
    public GameObject[] board;
    public float time = 1;

    void Update()
    {
        time -= Time.deltaTime;
        if (time <= 0)
        {
            Destroy(gameObject);
        }
    }
}
