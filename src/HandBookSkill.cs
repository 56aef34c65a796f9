/*
 * Binds one skill to a prefab slot. The constructor looks up the skill record, writes its name and
 * icon into the slot's SkillName label and Bubbleshow/Background texture, and registers a press
 * handler on the Bubbleshow child. Holding that button builds the same tooltip text as the detail
 * panel's Showbubble and opens it at the button; releasing it closes the tip.
 */
using UnityEngine;

public class HandBookSkill {

	/// <summary>
	/// Widgets found under the slot by child path, and the skill id whose tip the button shows.
	/// </summary>
	private UILabel  SkillName;
	private UITexture SkillTexture;
	private GameObject BubbleshowBtn;
	private int SkillId;
	
	/// <summary>
	/// go must have a SkillName child with a UILabel, a Bubbleshow child, and Bubbleshow/Background
	/// with a UITexture. If one is missing, FindChild returns null and the GetComponent call on it
	/// throws.
	/// </summary>
	public HandBookSkill(GameObject go,int skillId)
	{
		SkillId = skillId;
		config_skill skilldata = DataSet.GetSkill (SkillId);
		Transform  curTransform = go.transform;
		SkillName = curTransform.FindChild ("SkillName").GetComponent<UILabel> ();
		SkillTexture = curTransform.FindChild ("Bubbleshow/Background").GetComponent<UITexture> ();
		BubbleshowBtn = curTransform.FindChild("Bubbleshow").gameObject;
		SkillName.text = skillId.ToString();
		SkillName.text = skilldata.name;
		
		SkillTexture.mainTexture = ResourceManager.LoadIcon(skilldata.icon);
		// Assigning onPress replaces any handler already on that button, so only the latest
		// HandBookSkill built on a slot responds.
		UIEventListener.Get(BubbleshowBtn).onPress = Onsskill1;
	}
	
	
	/// <summary>
	/// Forwards the press state together with the id captured at construction; go is ignored.
	/// </summary>
	public void	Onsskill1(GameObject go,bool pressed)
	{
		
		Showbubble(pressed,SkillId);
	}
	
	/// <summary>
	/// Builds the tip while b is true and closes it when b is false. Costs and damages add a line
	/// only when nonzero: the sign picks the label and Mathf.Abs prints the number. So costSp 15
	/// gives the first SP label and 15, and costSp -15 gives the second label and 15.
	/// </summary>
	public void Showbubble(bool b,int skillid)
	{
		if(b)
		{
			string tipdesc = DataSet.GetSkill(skillid).name+"\n";
			UIPanelTip.Open();
			tipdesc = tipdesc + "\n[00ff00]" + DataSet.GetSkill(skillid).description + "\n\n";
			
			if(DataSet.GetSkill(skillid).costEn>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_6") + Mathf.Abs(DataSet.GetSkill(skillid).costEn)+"\n";
			}
			else if(DataSet.GetSkill(skillid).costEn<0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_7") + Mathf.Abs(DataSet.GetSkill(skillid).costEn)+"\n";
			}
			
			if(DataSet.GetSkill(skillid).costSp>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_8") + Mathf.Abs(DataSet.GetSkill(skillid).costSp)+"\n";
			}
			else if(DataSet.GetSkill(skillid).costSp<0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_9") + Mathf.Abs(DataSet.GetSkill(skillid).costSp)+"\n";
			}
			
			if(DataSet.GetSkill(skillid).costRage>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_10") + Mathf.Abs(DataSet.GetSkill(skillid).costRage)+"\n";
			}
			else if(DataSet.GetSkill(skillid).costRage<0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_11") + Mathf.Abs(DataSet.GetSkill(skillid).costRage)+"\n";
			}
			
			// target values outside the five cases add no line.
			switch((config_skill.TargetType)(DataSet.GetSkill(skillid).target))
			{
			case config_skill.TargetType.AllEnemy:
				tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_12") + "\n";
				break;
			case config_skill.TargetType.AllParty:
				tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_13") + "\n";
				break;
			case config_skill.TargetType.Enemy:
				tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_14") + "\n";
				break;
			case config_skill.TargetType.Party:
				tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_15") + "\n";
				break;
			case config_skill.TargetType.Self:
				tipdesc = tipdesc  + DataSet.text ("client_gamecard_skill_16") + "\n";
				break;
			}
			// distance_min and distance_max print as a range; for example, 2 and 5 give 2-5.
			tipdesc = tipdesc + DataSet.text ("client_gamecard_skill_17") + DataSet.GetSkill(skillid).distance_min+"-"+DataSet.GetSkill(skillid).distance_max + "\n";
			if(DataSet.GetSkill(skillid).cant_use_after_move>0)
			{
				tipdesc = tipdesc + DataSet.text("client_gamecard_skill_18") + "\n";
			}
			
			if(DataSet.GetSkill(skillid).cant_counterattack>0)
			{
				tipdesc = tipdesc + DataSet.text("client_gamecard_skill_19") + "\n";
			}
			
			if(DataSet.GetSkill(skillid).en_damage!=0)
			{
				if(DataSet.GetSkill(skillid).en_damage>0)
				{
					tipdesc += DataSet.text("client_gamecard_skill_20") + Mathf.Abs(DataSet.GetSkill(skillid).en_damage)+"\n";
				}
				else
				{
					tipdesc += DataSet.text("client_gamecard_skill_21") + Mathf.Abs(DataSet.GetSkill(skillid).en_damage)+"\n";
				}
			}
			
			if(DataSet.GetSkill(skillid).rage_damage!=0)
			{
				if(DataSet.GetSkill(skillid).rage_damage>0)
				{
					tipdesc += DataSet.text("client_gamecard_skill_22") + Mathf.Abs(DataSet.GetSkill(skillid).rage_damage)+"\n";
				}
				else
				{
					tipdesc += DataSet.text("client_gamecard_skill_23") + Mathf.Abs(DataSet.GetSkill(skillid).rage_damage)+"\n";
				}
			}
			
			if(DataSet.GetSkill(skillid).sp_damage!=0)
			{
				if(DataSet.GetSkill(skillid).sp_damage>0)
				{
					tipdesc += DataSet.text("client_gamecard_skill_24") + Mathf.Abs(DataSet.GetSkill(skillid).sp_damage)+"\n";
				}
				else
				{
					tipdesc += DataSet.text("client_gamecard_skill_25") + Mathf.Abs(DataSet.GetSkill(skillid).sp_damage)+"\n";
				}
			}
			
			// atkF and maxhpF print as truncated whole percents, so 0.8 gives 80%. The flat
			// bonuses below print as stored, and only when positive.
			if(DataSet.GetSkill(skillid).atkF>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_26") + (int)(DataSet.GetSkill(skillid).atkF*100) + "%" + "\n";
			}
			
			if(DataSet.GetSkill(skillid).pdefPlus>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_27") + DataSet.GetSkill(skillid).pdefPlus+"\n";
			}
			
			if(DataSet.GetSkill(skillid).mdefPlus>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_28") + DataSet.GetSkill(skillid).mdefPlus+"\n";
			}
			
			if(DataSet.GetSkill(skillid).evaPlus>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_29") + DataSet.GetSkill(skillid).evaPlus+"\n";
			}
			
			if(DataSet.GetSkill(skillid).hitPlus>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_30") + DataSet.GetSkill(skillid).hitPlus+"\n";
			}
			
			if(DataSet.GetSkill(skillid).criticalPlus>0)
			{
				tipdesc += DataSet.text("client_gamecard_skill_31") + DataSet.GetSkill(skillid).criticalPlus+"\n";
			}
			
			if(DataSet.GetSkill(skillid).maxhpF>0f)
			{
				tipdesc += DataSet.text("client_gamecard_skill_32") + (int)(DataSet.GetSkill(skillid).maxhpF*100) + "%" + "\n";
			}
			
			// Each state line puts the chance percent into its localized template, then appends
			// the state's name and description from GetState.
			if(DataSet.GetSkill(skillid).statePlus1 != 0)
			{
				tipdesc = tipdesc+(string.Format(DataSet.text("client_gamecard_skill_33"),(int)(DataSet.GetSkill(skillid).prob1*100)))+ DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).name+":"+DataSet.GetState(DataSet.GetSkill(skillid).statePlus1).description+"\n";
				
			}
			
			if(DataSet.GetSkill(skillid).statePlus2 != 0)
			{
				tipdesc = tipdesc+(string.Format(DataSet.text("client_gamecard_skill_34"),(int)(DataSet.GetSkill(skillid).prob2*100))) + DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).name+":"+DataSet.GetState(DataSet.GetSkill(skillid).statePlus2).description+"\n";
				
			}
			
			
			
			// The tip is anchored at the button's world position, found by transforming its local
			// origin.
			Vector3 pos = BubbleshowBtn.transform.TransformPoint(new Vector3(0,0,0));
			UIPanelTip.Instance.SetTip(false,pos,tipdesc,skillid);
		}
		else
		{
			UIPanelTip.Close();
		}
	}

}
