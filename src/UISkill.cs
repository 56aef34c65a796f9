using UnityEngine;

/// <summary>
/// An entry of the action menu's skill list; a click selects its skill on the map.
/// </summary>
public class UISkill : MonoBehaviour
{
    public UILabel name;
    public Skill skill;

    public void Init(GameBattler battler, Skill s)
    {
        skill = s;
        name.text = s.valid ? s.name() : string.Empty;
    }
}
