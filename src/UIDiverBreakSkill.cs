/*
 * Shows a pilot's name, icon and two skills, and shows a skill's details while its button is held
 * down. InitDiverBreakSkill must run first, to find the labels and textures under the given
 * object. InitGameDriver then takes the pilot, wires the two press handlers and fills the views
 * through InitPanel. toLeft is only passed on to UIPanelTip.SetTip.
 */
using UnityEngine;

public class UIDiverBreakSkill : MonoBehaviour
{
    private UILabel PilotName;
    private UITexture PilotIcon;
    private UILabel SkillName1;
    private UITexture SkillGround1;
    private UILabel SkillName2;
    private UITexture SkillGround2;
    private GameDriver GaDriver;
    public UIButton[] SkillButton;
 
    private bool toLeft;

    public void InitDiverBreakSkill(GameObject go,bool toLeft )
    {
        this.toLeft = toLeft;
        // Each path must exist under go, or the lookup throws.
        PilotName = go.transform.FindChild("PilotsName").GetComponent<UILabel>();
        PilotIcon = go.transform.FindChild("PilotsIcon").GetComponent<UITexture>(); 
 
        SkillName1 = go.transform.FindChild("SSkill1/SkillName").GetComponent<UILabel>();
        SkillGround1 = go.transform.FindChild("SSkill1/Bubbleshow/Background").GetComponent<UITexture>(); 
 
       SkillName2 = go.transform.FindChild("SSkill2/SkillName").GetComponent<UILabel>();
       SkillGround2 = go.transform.FindChild("SSkill2/Bubbleshow/Background").GetComponent<UITexture>(); 
   }

    public void InitGameDriver(GameDriver driver)
    {
        GaDriver = driver;
        UIEventListener.Get(SkillButton[0].gameObject).onPress = SkillBut1;
        UIEventListener.Get(SkillButton[1].gameObject).onPress = SkillBut2;

        InitPanel();
    }

    public void InitPanel()
    {
        PilotName.text = GaDriver.name();
        PilotIcon.mainTexture = ResourceManager.LoadIcon(GaDriver.icon());
        SkillName1.text = GaDriver.skill1().name();
        SkillGround1.mainTexture = ResourceManager.LoadIcon(GaDriver.skill1().icon());
        SkillName2.text = GaDriver.skill2().name();
        SkillGround2.mainTexture = ResourceManager.LoadIcon(GaDriver.skill2().icon());
    }

    public void SkillBut1(GameObject go, bool b)
    {
        // Index 0 selects the button whose position anchors the tip.
        Showbubble(0, b, GaDriver.skill1(), GaDriver.skill1()._baseId);
    }

    public void SkillBut2(GameObject go, bool b)
    { 
        Showbubble(1, b, GaDriver.skill2(), GaDriver.skill2()._baseId);
    }

    public void Showbubble(int i, bool b, Skill skl, int skillid)
    {
        // A press opens the tip at the button's world position; the release closes it.
        if (b)
        {
            UIPanelTip.Open();

            string s = GameCard.GetSkillDetallInfo(skl, 0);
            // The button's local origin converted to world space.
            Vector3 vec = SkillButton[i].transform.TransformPoint(new Vector3(0, 0, 0));
            UIPanelTip.Instance.SetTip(toLeft, vec, s, skillid);
        }
        else
        {
            UIPanelTip.Close();
        }
    }
}
