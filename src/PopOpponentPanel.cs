using UnityEngine;

/// <summary>
/// Arena opponent popup; item_b holds the reward items of the fight chosen there, shown after it.
/// </summary>
public class PopOpponentPanel : MonoBehaviour {
    public static int[] item_b;
}
