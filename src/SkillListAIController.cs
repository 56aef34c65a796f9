/*
 * A scripted AI that takes its skills from a SkillList chosen by the map's turn counter. Each
 * update it tries the attack skills in order, casting at the first one that finds a target.
 * Failing that, it moves toward the first skill target that gives a path, and otherwise waits.
 * skillNow is shared state: the finder methods set it before FindBattler invokes the condition
 * delegates that read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using battle;

public class SkillListAIController : AIController
{
	private SkillList[] skilllist;

	private Skill skillNow;

	/// <summary>
	/// Holds the ids of single-target skills cast since the last OnSelect, which UseSkill then
	/// skips. AOE casts are not recorded.
	/// </summary>
	List<int> used_skill_list = new List<int>();

	public SkillListAIController(SkillList[] skillLists)
	{
		skilllist = skillLists;
	}

	override public void Bind(GameBattler battler)
	{
		base.Bind(battler);
		_battler.onSkillEnd += onSkillEnd;
	}

	/// <summary>
	/// Clears appointment when skillNow, the skill this controller last evaluated, is skill2. That
	/// is the map skill UseSkill puts first while appointment is set.
	/// </summary>
	void onSkillEnd(GameBattler bt)
	{
		if (skillNow == _battler.skill2())
			appointment = false;
	}



	public override void OnSelect ()
	{
		base.OnSelect ();
		used_skill_list.Clear ();
	}

	public override Skill GetUsefulCounterAttackSkill (GameBattler target)
	{
		// The turn counter cycles through the lists: with 3 lists, turn 7 uses list 1. Counter
		// skills are tried in order, and the first one usable on the target wins. Null means no
		// counterattack.
		int skilllist_index = _battler.map.Tuns % skilllist.Length;
		var _skilllist = skilllist[skilllist_index];
		for(int i = 0; i < _skilllist.counterskill.Length; i ++)
		{
			Skill skill = GetSkillByIndex(_skilllist.counterskill[i]);
			if(skill != null && _battler.skill_can_use(skill, target))
				return skill;
		}
		return null;
	}

	private Skill GetSkillByIndex(int index)
	{
		switch ((GameMap.SKILL_INDEX)index) {
		case GameMap.SKILL_INDEX.SKILL1:
			return _battler.skill1 ();

		case GameMap.SKILL_INDEX.SKILL2:
			return _battler.skill2 ();

		case GameMap.SKILL_INDEX.SKILL3:
			return _battler.skill3 (); 

		case GameMap.SKILL_INDEX.SKILL4:
			return _battler.skill4 (); 
		}
		return null;
	}

	private static int MAP_SKILL_INDEX = (int)GameMap.SKILL_INDEX.SKILL2;

	/// <summary>
	/// Scans every offset whose Manhattan distance lies within the skill's min and max range and
	/// counts useful battlers in that area. If the skill has a negative attack factor, attack plus
	/// or max-HP factor, only battlers below max HP count. Negative rage or SP damage counts only
	/// battlers below max rage or SP. Any other skill counts every battler hit. Only a strictly
	/// higher count replaces the best, so ties keep the earlier tile, and a count of zero casts
	/// nothing.
	/// </summary>
	private bool AOESkill(Skill skill) //主动使用AOE技能
	{
		skillNow = skill;
		int tx = 0;
		int ty = 0;
		int bestCount = 0;

		if(_battler.skill_can_use(skillNow))
		{
			int range = skill.data.distance_max;
			for(int x = -range; x <= range; x ++)
			for(int y = -range; y <= range; y ++)
			{
				int d = Math.Abs(x) + Math.Abs(y);
				if(d > skill.data.distance_max || d < skill.data.distance_min)
					continue;
				
				var actors = _battler.GetSkillTargetBattlers(x + _battler.x, y + _battler.y, skill);
				int goodnum = 0;
				foreach(GameBattler target in actors)
				{
					if(skillNow.atkFactor() < 0 || skillNow.atkPlus() < 0 || skillNow.maxhpFactor() < 0)
					{
						if(target.hp < target.maxhp())
						{
							goodnum ++;
						}
					}
					else if(skillNow.rage_damage() < 0)
					{
						if(target.rage < target.maxrage())
						{
							goodnum ++;
						}
					}
					else if(skillNow.sp_damage() < 0)
					{
						if(target.sp < target.maxsp())
						{
							goodnum ++;
						}
					}
					else
					{
						goodnum ++;
					}
				}
				if(bestCount < goodnum) 
				{
					bestCount = goodnum;
					tx = x + _battler.x;
					ty = y + _battler.y;
				}
			}

			if(bestCount > 0)
			{
				_battler.Attack(tx, ty, skill);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// This is a FindBattler condition, and the candidate must be a valid target for skillNow. With
	/// no best yet, it passes if a negative-damage skill would help it, or for other skills,
	/// always. With a best, it wins by missing more of that stat, or for other skills, by being
	/// closer.
	/// </summary>
	bool FindClosetUsefullCondition(GameBattler _this, GameBattler newTarget, GameBattler lastTarget)
	{
		//新的条件必须可释放技能么？
		if(_this.skill_can_use(skillNow, newTarget))
		{
			//已经搜索到最好目标了
			if(lastTarget != null)
			{
				if(skillNow.atkFactor() < 0 || skillNow.atkPlus() < 0 || skillNow.maxhpFactor() < 0)
				{
					return newTarget.maxhp() - newTarget.hp > lastTarget.maxhp() - lastTarget.hp;
				}
				else if(skillNow.rage_damage() < 0)
				{
					return newTarget.maxrage() - newTarget.rage > lastTarget.maxrage() - lastTarget.rage;
				}
				else if(skillNow.sp_damage() < 0)
				{
					return newTarget.maxsp() - newTarget.sp > lastTarget.maxsp() - lastTarget.sp;
				}
				else if(BattleAStar.Distance(_this, newTarget) < BattleAStar.Distance(_this, lastTarget))
				{
					return true;
				}
			}
			//没有搜索到最好目标
			else
			{
				if(skillNow.atkFactor() < 0 || skillNow.atkPlus() < 0 || skillNow.maxhpFactor() < 0)
				{
					return newTarget.hp < newTarget.maxhp();
				}
				else if(skillNow.rage_damage() < 0)
				{
					return newTarget.rage < newTarget.maxrage();
				}
				else if(skillNow.sp_damage() < 0)
				{
					return newTarget.sp < newTarget.maxsp();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 找到释放技能的目标地块
	/// </summary>
	/// <param name="skill">Skill.</param>
	private GameBattler FindSkillTarget(Skill skill)
	{
		skillNow = skill;
		if(_battler.skill_can_use(skillNow))
		{
			return _battler.map.FindBattler(_battler, FindClosetUsefullCondition);
		}
		return null;
	}

	private void UseSkill()
	{
		int skilllist_index = _battler.map.Tuns % skilllist.Length;
		var _skilllist = skilllist[skilllist_index];
		// 首位添加地图技能
		GameBattler target = null;

		// Takes the attack indexes of this turn's list. The map skill is put first when the new
		// auto system is on and appointment is set, unless the list already holds it.
		List<int> SkillList = new List<int>();
		SkillList.AddRange(_skilllist.attackskill);

		if (DataSet.world.client_battle_new_auto_system && appointment && !SkillList.Contains(MAP_SKILL_INDEX))
		{
			SkillList.Insert(0, MAP_SKILL_INDEX);
		}

		for(int i = 0; i < SkillList.Count; i++)
		{
			Skill skill = GetSkillByIndex(SkillList[i]);
			if(skill != null && !used_skill_list.Contains(skill.id()))
			{
				if(!skill.aoe())
				{
					target = FindSkillTarget(skill);
					if(target != null)
					{
						used_skill_list.Add(skill.id());
						_battler.Attack(target.x, target.y, skill);
						return;
					}
				}
				else
				{
					if(AOESkill(skill))
					{
						return;
					}
				}
			}
		}
	}

	/// <summary>
	/// Accepts any battler GoodSkillTarget allows for skillNow and keeps the one at the smallest
	/// Manhattan distance. Ties keep the earlier battler.
	/// </summary>
	private bool FindClosetMoveTargetCondition(GameBattler _this, GameBattler newTarget, GameBattler lastTarget)
	{
		//新的条件能释放技能吗？
		if(_this.GoodSkillTarget(newTarget, skillNow))
		{			
			//已经搜索到了最近的目标
			if(lastTarget != null)
			{
				if(BattleAStar.Distance(_this, newTarget) < BattleAStar.Distance(_this, lastTarget))
				{
					return true;
				}
			}
			else
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 找到移动的目标地块
	/// </summary>
	/// <param name="skill">Skill.</param>
	private GameBattler FindMoveTarget(Skill skill)
	{
		skillNow = skill;
		if(_battler.skill_can_use(skillNow))
		{
			return _battler.map.FindBattler(_battler, FindClosetMoveTargetCondition);
		}
		return null;
	}

	/// <summary>
	/// Walks toward the target of the first attack skill whose path has at least one step. Unlike
	/// UseSkill, it ignores used skills and the map skill.
	/// </summary>
	private void Move()
	{
		int skilllist_index = _battler.map.Tuns % skilllist.Length;
		SkillList _skilllist = skilllist[skilllist_index];
		GameBattler target = null;

		for(int i = 0; i < _skilllist.attackskill.Length; i++)
		{
			Skill skill = GetSkillByIndex(_skilllist.attackskill[i]);
			if(skill != null)
			{
				target = FindMoveTarget(skill);
				if (target != null)
				{
					var pathlist = _battler.map.aStar.FindPath(_battler.movement(), _battler.x, _battler.y, target.x, target.y);
					if (pathlist.Count >= 2)
					{
						_battler.Move(GameBattler.GetMoveDirList(pathlist));
						return;
					}
				}
			}
		}
	}

	public override void OnUpdate ()
	{
		GameBattler _this = _battler;
		GameMapHand map = _battler.map as GameMapHand;

		if(map.pause == true)
			return;

		// No decision is made while the map holds queued actions. The same test is repeated after
		// UseSkill and Move, so an action they add ends the update.
		if(map.actions.Count > 0)
			return;

		if(_battler.actionEnd == true)
			return;
		
		UseSkill();
		if(map.actions.Count > 0)
			return;
		if(_battler.actionEnd == true)
			return;

		if (_this.can_move == true)
		{
			#region 有效路径
			Move();
			if(map.actions.Count > 0)
				return;
			#endregion
		}
		if(map.actions.Count > 0)
			return;
		if(_battler.actionEnd == false)
		{
			_this.Wait();
		}
	}


}
