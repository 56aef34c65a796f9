// Stand-in for NGUI's UITweener: after `delay`, plays its tween once over `duration` seconds of frame time.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once
    }

    public Style style;
    public float delay;
    public float duration = 1f;
    float elapsed;

    public void PlayForward()
    {
        elapsed = 0f;
        enabled = true;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay)
            return;
        float factor = duration > 0f ? Mathf.Clamp01((elapsed - delay) / duration) : 1f;
        OnUpdate(factor);
        if (factor >= 1f)
            enabled = false;
    }

    protected abstract void OnUpdate(float factor);
}
