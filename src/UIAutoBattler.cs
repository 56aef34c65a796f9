using UnityEngine;

/// <summary>
/// One of the local player's battlers in the auto-battle list.
/// </summary>
public class UIAutoBattler : MonoBehaviour
{
    public UITexture icon;
    public UILabel name;

    public void Init(GameBattler b)
    {
        icon.mainTexture = ResourceManager.LoadIcon(b.icon1());
        name.text = b.name();
    }
}
