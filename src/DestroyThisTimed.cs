using UnityEngine;

/// <summary>
/// Destroys its game object once time seconds have passed.
/// </summary>
public class DestroyThisTimed : MonoBehaviour
{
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
