// Stand-in for NGUI's SpringPanel: springs its object's local position to `target` over the frames, then disables itself.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
    public Vector3 target;
    public float strength = 10f;

    void Update()
    {
        Vector3 pos = Vector3.Lerp(transform.localPosition, target, 1f - (float)System.Math.Exp(-strength * Time.deltaTime));
        if ((pos - target).sqrMagnitude < 0.01f)
        {
            pos = target;
            enabled = false;
        }
        transform.localPosition = pos;
    }
}
