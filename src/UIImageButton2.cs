using UnityEngine;

/// <summary>
/// Image button whose disabled state only greys it; it still receives clicks.
/// </summary>
public class UIImageButton2 : MonoBehaviour
{
    public UISprite target;
    bool _enabled = true;

    public bool isEnabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            target.color = value ? Color.white : Color.gray;
        }
    }
}
