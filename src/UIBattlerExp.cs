using UnityEngine;

/// <summary>
/// A card on the victory screen with the exp it gained.
/// </summary>
public class UIBattlerExp : MonoBehaviour
{
    public UITexture icon;
    public UILabel exp;
    public BitmapFont level;

    public void Init(GameCard card, int add_exp)
    {
        icon.mainTexture = ResourceManager.LoadIcon(card.icon1());
        exp.text = "[00ff00]+" + add_exp;
        level.number = card.level();
    }
}
