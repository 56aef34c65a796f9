// Stand-in for NGUI's UIImageButton: shows the normal or disabled sprite name on the button's UISprite; a disabled
// one takes no touch (UICamera.Touchable), as NGUI turns its collider off.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
    public string normalSprite;
    public string hoverSprite;
    public string pressedSprite;
    public string disabledSprite;
    [SerializeField] bool mEnabled = true;

    public bool isEnabled
    {
        get { return mEnabled; }
        set { mEnabled = value; UpdateImage(); }
    }

    public void UpdateImage()
    {
        UISprite sprite = GetComponentInChildren<UISprite>();
        if (sprite != null)
            sprite.spriteName = mEnabled ? normalSprite : disabledSprite;
    }
}
