// Stand-in for NGUI's UIRect: the common base of widgets and panels; keeps the alpha the scripts set.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    [SerializeField] float mAlpha = 1f;

    public virtual float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value; }
    }
}
