/*
 * Fills the matched opponent's display from an ArenaMemberInfo: the icon is loaded by name, name
 * and level are set as text, and score, rank and fc are shown as bitmap-font numbers.
 */
using UnityEngine;

/// <summary>
/// The matched opponent on the real-time arena panel.
/// </summary>
public class UIGroupMember : MonoBehaviour
{
    public UITexture icon;
    public UILabel name;
    public UILabel level;
    public BitmapFont score;
    public BitmapFont rank;
    public BitmapFont fc;

    public void UpdateMember(ArenaMemberInfo info)
    {
        icon.mainTexture = ResourceManager.LoadIcon(info.icon);
        name.text = info.name;
        level.text = info.level.ToString();
        score.number = info.score;
        rank.number = info.rank;
        fc.number = info.fc();
    }
}
