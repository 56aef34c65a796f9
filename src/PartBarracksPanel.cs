using UnityEngine;

/// <summary>
/// Alliance barracks part of UIUnion; card is the mech last picked from its list.
/// </summary>
public class PartBarracksPanel : MonoBehaviour {
    public GameCard card;
}
