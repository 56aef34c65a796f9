// Stand-in for NGUI's RealTime: the frame time that keeps running while Time.timeScale is 0.
using UnityEngine;

public class RealTime : MonoBehaviour
{
    public static float deltaTime
    {
        get { return Time.unscaledDeltaTime; }
    }
}
