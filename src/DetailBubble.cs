using UnityEngine;

/// <summary>
/// World boss rank bubble: one player's name, damage and team.
/// </summary>
public class DetailBubble : MonoBehaviour {
    public UILabel name;
    public UILabel damage;
    public TeamGroup6 teamgroup6;

    /// <summary>
    /// The team comes from lo (card ids of the player's own cards) when given, else from pdi.cards, as
    /// TeamGroup6.GroupInfo takes them.
    /// </summary>
    public void BubbleInfo(long[] lo, GameWorld.PlayerDamageInfo pdi)
    {
        name.text = pdi.player.name;
        damage.text = pdi.damage.ToString();
        teamgroup6.GroupInfo(lo, pdi.cards);
    }
}
