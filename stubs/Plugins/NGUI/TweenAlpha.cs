// Stand-in for NGUI's TweenAlpha: fades its object's widget or panel alpha from `from` to `to`.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor)
    {
        UIRect rect = GetComponent<UIRect>();
        if (rect != null)
            rect.alpha = Mathf.Lerp(from, to, factor);
    }
}
