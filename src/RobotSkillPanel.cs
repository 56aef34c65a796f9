/*
 * Shows a card's four skill slots with their levels and the player's free skill points. Each up
 * button sends a raise request carrying its slot index, and the reset button sends a reset
 * request. Both replies store the free-point timer and pass their result to Refresh, which redraws
 * UIFactory and this panel on success or shows the error. Closing hides the panel and switches the
 * factory back to its first tab.
 */
using UnityEngine;

/// <summary>
/// Factory tab listing the card's two skills and its pilot's two skills with their levels; a
/// skill's button raises it for a skill point (P 13), the reset button buys the skill points back
/// (P 72).
/// </summary>
public class RobotSkillPanel : MonoBehaviour
{
    public UILabel[] skillname;
    public UILabel[] skilllevel;
    public UIImageButton[] btnup;
    public UIImageButton resetbtn;
    public UILabel skillpoint;
    public UIImageButton closebtn;
    public GameCard card;

    void Start()
    {
        UIEventListener.Get(closebtn.gameObject).onClick = OnBack;
        // Exactly four up buttons are wired, so btnup must hold at least four entries.
        for (int i = 0; i < 4; i++)
        {
            UIEventListener.Get(btnup[i].gameObject).onClick = OnUpSkill;
        }
        UIEventListener.Get(resetbtn.gameObject).onClick = OnResetSkillpoint;
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    public void CardInfo(GameCard c)
    {
        card = c;
        Skill[] skills = { c.skill1(), c.skill2(), c.skill3(), c.skill4() };
        for (int i = 0; i < 4; i++)
        {
            // A slot whose skill is not valid shows empty labels instead of a name and level.
            skillname[i].text = skills[i].valid ? skills[i].name() : string.Empty;
            skilllevel[i].text = skills[i].valid ? skills[i].level().ToString() : string.Empty;
        }
        skillpoint.text = GamePlayer.LocalPlayer.skill_point.ToString();
    }

    void OnUpSkill(GameObject go)
    {
        GamePlayer.Msg_c2s_AddSkillLevel msg = new GamePlayer.Msg_c2s_AddSkillLevel();
        msg.card = card.GetID();
        for (int i = 0; i < 4; i++)
        {
            // The clicked button's position, 0 to 3, becomes the skill index sent.
            if (go == btnup[i].gameObject)
            {
                msg.skillIndex = i;
            }
        }
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_AddSkillLevel, msg);
        Engine.ShowWaitingUI();
    }

    void OnResetSkillpoint(GameObject go)
    {
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_ResetSkillPoint, null);
        Engine.ShowWaitingUI();
    }

    public void OnUpSkillAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_AddSkillLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_AddSkillLevelAck>();
        // The timer is stored even when the reply carries an error.
        GamePlayer.LocalPlayer.free_skill_point_timer = ack.time_left;
        Refresh(ack.result);
    }

    public void OnResetSkillpointAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_ResetSkillPointAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_ResetSkillPointAck>();
        GamePlayer.LocalPlayer.free_skill_point_timer = ack.time_left;
        Refresh(ack.error);
    }

    /// <summary>
    /// An empty result redraws the skills and the card's stats from the synced data; anything
    /// else is an error key.
    /// </summary>
    void Refresh(string result)
    {
        if (string.IsNullOrEmpty(result))
        {
            // Factory data is refreshed first, so the card and money redraws that follow read the
            // synced values.
            UIFactory.Instance.UpdataData();
            UIFactory.Instance.CardInfo(card);
            UIFactory.Instance.UpdateMoney();
            CardInfo(card);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(result), null, null);
        }
    }

    void OnBack(GameObject go)
    {
        SetAct(false);
        // Setting both value and startsChecked on the first tab's toggle returns the factory to
        // that tab.
        UIFactory.Instance.btn0.GetComponent<UIToggle>().value = true;
        UIFactory.Instance.btn0.GetComponent<UIToggle>().startsChecked = true;
    }
}
