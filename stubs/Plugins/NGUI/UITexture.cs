// Stand-in for NGUI's UITexture: keeps the texture the scripts set; draws nothing.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    [SerializeField] Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}
