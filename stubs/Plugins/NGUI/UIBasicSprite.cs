// Stand-in for NGUI's UIBasicSprite: the base of sprites and textures; keeps the fill amount.
using UnityEngine;

public abstract class UIBasicSprite : UIWidget
{
    [SerializeField] float mFillAmount = 1f;

    public float fillAmount
    {
        get { return mFillAmount; }
        set { mFillAmount = value; }
    }
}
