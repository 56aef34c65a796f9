using UnityEngine;

/// <summary>
/// A number shown in the game's digit font.
/// </summary>
public class BitmapFont : MonoBehaviour
{
    public int number;
}
