using UnityEngine;

/// <summary>
/// A skill slot of the battle skill bar; an empty slot ignores clicks.
/// </summary>
public class UISkillIcon : MonoBehaviour
{
    public UITexture icon;
    public GameObject selectframe;
    public Skill skill;
    public bool disable_click;

    public void UpdateSkill(GameBattler battler, Skill s)
    {
        skill = s;
        disable_click = !s.valid;
        icon.mainTexture = s.valid ? ResourceManager.LoadIcon(s.icon()) : null;
    }

    public void SetShowSelectFrame(bool show)
    {
        selectframe.SetActive(show);
    }
}
