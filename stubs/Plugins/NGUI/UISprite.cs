// Stand-in for NGUI's UISprite: keeps the sprite name the scripts set; draws nothing.
using UnityEngine;

public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName;

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}
