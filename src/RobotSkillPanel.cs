using UnityEngine;

/// <summary>
/// Factory tab listing the card's two skills and its pilot's two skills with their levels.
/// </summary>
public class RobotSkillPanel : MonoBehaviour
{
    public UILabel[] skillname;
    public UILabel[] skilllevel;
    public UIImageButton closebtn;

    void Start()
    {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    public void CardInfo(GameCard c)
    {
        Skill[] skills = { c.skill1(), c.skill2(), c.skill3(), c.skill4() };
        for (int i = 0; i < 4; i++)
        {
            skillname[i].text = skills[i].valid ? skills[i].name() : string.Empty;
            skilllevel[i].text = skills[i].valid ? skills[i].level().ToString() : string.Empty;
        }
    }

    void OnBack(GameObject go)
    {
        SetAct(false);
        UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
        UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
    }
}
