/*
 * Shows a pilot's name, portrait and two skills on a UI card, and pops up a tooltip describing a
 * skill while its button is held. InitDiverBreakSkill must run first to find the label and texture
 * children of the given object. InitGameDriver then fills them from DataSet and stores the pilot
 * ID. Start binds press events on the first two entries of SkillButton. Each press handler passes
 * its slot and the pilot's matching skill to Showbubble, which builds the tooltip text on press
 * and closes the tip on release.
 */
using System.Linq;
using UnityEngine;

public class DiverSkill : MonoBehaviour
{              

   UILabel PilotName; //飞行员名称
   UITexture PilotIcon; //飞行员头像
   UILabel SkillName1;   //第一个技能名称
   UITexture SkillGround1;// 第一个技能图片
   UILabel SkillName2;   //第二个技能名称
   UITexture SkillGround2;// 第二个技能图片
   int ID;//飞行员ID
    /// <summary>
    /// Set from outside. Start and Showbubble use indexes 0 and 1, so it needs at least two
    /// entries, and entry i is where the tooltip for skill slot i is anchored.
    /// </summary>
    public UIButton[] SkillButton;
    private bool toLeft ;

   /// <summary>
   /// Only looks up child components by path under go. It must be called before InitGameDriver,
   /// which writes into these fields. The toLeft flag is just stored.
   /// </summary>
   public void InitDiverBreakSkill(GameObject go,bool toLeft)
   {
       this.toLeft = toLeft;
       PilotName = go.transform.FindChild("PilotsName").GetComponent<UILabel>();
       PilotIcon = go.transform.FindChild("PilotsIcon").GetComponent<UITexture>();
       SkillName1 = go.transform.FindChild("SSkill1/SkillName").GetComponent<UILabel>();
       SkillGround1 = go.transform.FindChild("SSkill1/Bubbleshow/Background").GetComponent<UITexture>();
       SkillName2 = go.transform.FindChild("SSkill2/SkillName").GetComponent<UILabel>();
       SkillGround2 = go.transform.FindChild("SSkill2/Bubbleshow/Background").GetComponent<UITexture>();
   }
   /// <summary>
   /// Each skill lookup goes through the driver record, so the driver's skill1 and skill2 ids pick
   /// both the icons and the names. ID is kept for the press handlers, which look the skills up
   /// again when a button is pressed.
   /// </summary>
   public void InitGameDriver(int id)
   {
       ID = id;
       PilotName.text = DataSet.GetDriver(id).name;
       PilotIcon.mainTexture = ResourceManager.LoadIcon(DataSet.GetDriver(id).icon); 
       SkillGround1.mainTexture = ResourceManager.LoadIcon( DataSet.GetSkill(DataSet.GetDriver(id).skill1).icon);
       SkillGround2.mainTexture = ResourceManager.LoadIcon( DataSet.GetSkill(DataSet.GetDriver(id).skill2).icon);
	   SkillName1.text= DataSet.GetSkill(DataSet.GetDriver(id).skill1).name;
	   SkillName2.text= DataSet.GetSkill(DataSet.GetDriver(id).skill2).name;
   }


    void Start()
    {
        // onPress reports true on press and false on release, and Showbubble uses that flag to
        // open or close the tip.
        UIEventListener.Get( SkillButton[0].gameObject).onPress  = Onsskill1;
        UIEventListener.Get(SkillButton[1].gameObject).onPress  = Onwskill2;
    }
    public void Onsskill1(GameObject go,bool b)
    {
        // Relies on ID having been set by InitGameDriver before the first press.
        Showbubble(0,b, DataSet.GetDriver(ID).skill1);
    }
    public void Onwskill2(GameObject go,bool b)
    {
        Showbubble(1,b, DataSet.GetDriver(ID).skill2);
    }
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// i is the button slot used for placement, b the press state and skillid the skill to
    /// describe. The text is built section by section: name and green description, then costs,
    /// targeting and range, then damage, bonuses and added states. Most of the stat lines appear
    /// only for nonzero or positive values.
    /// </summary>
    public void Showbubble(int i,bool b,int skillid)
    {
        if (b)
        {
            string str = string.Concat(DataSet.GetSkill(skillid).name, "\n");
            // The tip panel is opened before the text is built, and the finished text is handed to
            // UIPanelTip.Instance at the end.
            UIPanelTip.Open();
            int Pos = i <= 1 ? 160 - 100 * i - 20 * (i - 1) : 160 - 100 * i;
            // The [00ff00] tag colors the description green in NGUI labels, and the blank line
            // after it separates the description from the stats.
            str += "\n[00ff00]" + DataSet.GetSkill(skillid).description +"\n\n";
            #region 消耗
            // Positive and negative costs use different text keys, and the number shown is the
            // magnitude. A costEn of -5 appends the skill_7 text followed by 5, while zero adds
            // nothing. SP and rage costs follow the same pattern.
            if(DataSet.GetSkill(skillid).costEn > 0)
                str +=DataSet.text("client_gamecard_skill_6") +Mathf.Abs(DataSet.GetSkill(skillid).costEn)+"\n";
            else if(DataSet.GetSkill(skillid).costEn < 0)
                     str +=DataSet.text("client_gamecard_skill_7") + Mathf.Abs(DataSet.GetSkill(skillid).costEn) + "\n";
            if(DataSet.GetSkill(skillid).costSp > 0)
                str +=DataSet.text("client_gamecard_skill_8") + Mathf.Abs(DataSet.GetSkill(skillid).costSp) + "\n";
            else if (DataSet.GetSkill(skillid).costSp < 0)
                     str +=DataSet.text("client_gamecard_skill_9") + Mathf.Abs(DataSet.GetSkill(skillid).costSp) + "\n";
			if(DataSet.GetSkill(skillid).costRage > 0)
				str +=DataSet.text("client_gamecard_skill_10") + Mathf.Abs(DataSet.GetSkill(skillid).costRage) + "\n";
			else if(DataSet.GetSkill(skillid).costRage < 0)
			str +=DataSet.text("client_gamecard_skill_11") + Mathf.Abs(DataSet.GetSkill(skillid).costRage) + "\n";
            #endregion
            #region 目标
            // The stored target is cast to the enum, and values without a case add no target line.
            switch((config_skill.TargetType)DataSet.GetSkill(skillid).target)
            {
                case config_skill.TargetType.AllEnemy:
                    str +=DataSet.text("client_gamecard_skill_12")  + "\n";
                break;
                case config_skill.TargetType.AllParty:
                    str +=DataSet.text("client_gamecard_skill_13")  + "\n";
                break;
                case config_skill.TargetType.Enemy:
                    str +=DataSet.text("client_gamecard_skill_14")  + "\n";
                break;
                case config_skill.TargetType.Party:
                    str +=DataSet.text("client_gamecard_skill_15")  + "\n";
                break;
                case config_skill.TargetType.Self:
                    str +=DataSet.text("client_gamecard_skill_16")  + "\n";
                break;
                default:
                break;
            }
            
            // The range line is always added as min-max, so distance_min 1 and distance_max 3 give
            // 1-3.
            str += DataSet.text("client_gamecard_skill_17")+ DataSet.GetSkill(skillid).distance_min + "-"+
                DataSet.GetSkill(skillid).distance_max +"\n";
            if(DataSet.GetSkill(skillid).cant_use_after_move>0)
                str +=DataSet.text("client_gamecard_skill_18")+ "\n";
            if(DataSet.GetSkill(skillid).cant_counterattack>0)
                str +=DataSet.text("client_gamecard_skill_19")+ "\n";
            
            #endregion
            #region 伤害
            // The nested check picks the positive or negative wording and shows the magnitude, as
            // the costs do. The rage and SP damage blocks below work the same way.
            if(DataSet.GetSkill(skillid).en_damage != 0)
            {
                if(DataSet.GetSkill(skillid).en_damage>0)
                    str +=DataSet.text("client_gamecard_skill_20") +Mathf.Abs(DataSet.GetSkill(skillid).en_damage) +"\n";
                else
                    str +=DataSet.text("client_gamecard_skill_21") +Mathf.Abs(DataSet.GetSkill(skillid).en_damage) +"\n";
            }
            if(DataSet.GetSkill(skillid).rage_damage != 0)
            {
                if(DataSet.GetSkill(skillid).rage_damage>0)
                    str +=DataSet.text("client_gamecard_skill_22") +Mathf.Abs(DataSet.GetSkill(skillid).rage_damage) +"\n";
                else
                    str +=DataSet.text("client_gamecard_skill_23") +Mathf.Abs(DataSet.GetSkill(skillid).rage_damage) +"\n";
            }
            if(DataSet.GetSkill(skillid).sp_damage != 0)
            {
                if(DataSet.GetSkill(skillid).sp_damage>0)
                    str +=DataSet.text("client_gamecard_skill_24") +Mathf.Abs(DataSet.GetSkill(skillid).sp_damage) +"\n";
                else
                    str +=DataSet.text("client_gamecard_skill_25") +Mathf.Abs(DataSet.GetSkill(skillid).sp_damage) +"\n";
            }
            // Factors are shown as whole percents, truncated by the int cast: atkF 1.25 gives
            // 125%, and 0.555 gives 55%. The flat bonuses below are printed as stored, and only
            // positive values appear.
            if(DataSet.GetSkill(skillid).atkF > 0)
                str +=DataSet.text("client_gamecard_skill_26") + (int)(DataSet.GetSkill(skillid).atkF *100) +"%\n";
            if(DataSet.GetSkill(skillid).pdefPlus > 0)
                str +=DataSet.text("client_gamecard_skill_27") + DataSet.GetSkill(skillid).pdefPlus +"\n";
            if(DataSet.GetSkill(skillid).mdefPlus > 0)
                str +=DataSet.text("client_gamecard_skill_28") + DataSet.GetSkill(skillid).mdefPlus +"\n";
            if(DataSet.GetSkill(skillid).evaPlus > 0)
                str +=DataSet.text("client_gamecard_skill_29") + DataSet.GetSkill(skillid).evaPlus +"\n";
            if(DataSet.GetSkill(skillid).hitPlus > 0)
                str +=DataSet.text("client_gamecard_skill_30") +DataSet.GetSkill(skillid).hitPlus +"\n";
            if(DataSet.GetSkill(skillid).criticalPlus > 0)
                str +=DataSet.text("client_gamecard_skill_31") + DataSet.GetSkill(skillid).criticalPlus +"\n";
            if(DataSet.GetSkill(skillid).maxhpF > 0)
                str +=DataSet.text("client_gamecard_skill_32") + (int)(DataSet.GetSkill(skillid).maxhpF *100) +"%\n";
            // The chance is formatted into the skill_33 text as a percent (prob1 0.3 gives 30).
            // The state's name and description from the state table follow it.
            if(DataSet.GetSkill(skillid).statePlus1 != 0)
                str += string.Format( DataSet.text("client_gamecard_skill_33"), (int)(DataSet.GetSkill(skillid).prob1*100)) + 
                DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).name+":" + DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).description+"\n";
            if(DataSet.GetSkill(skillid).statePlus2 != 0)
                str += string.Format( DataSet.text("client_gamecard_skill_34"), (int)(DataSet.GetSkill(skillid).prob2*100)) + 
                DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).name+":" + DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).description+"\n";
            #endregion
            // World position of the pressed button's origin, used as the tip anchor.
            Vector3 Poss = SkillButton[i].transform.TransformPoint(new Vector3(0,0,0));
            UIPanelTip.Instance.SetTip(false, Poss, str,skillid);
        }
        else
        {
            // Releasing either button closes the shared tip.
            UIPanelTip.Close();
        }
        
    }
}
