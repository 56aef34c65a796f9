/*
 * A single-attacker skill preview map on flat ground (height 0 everywhere), where one character
 * uses a skill on a fixed enemy defender. Awake creates the player and enemy groups, registers the
 * defender and resets it. SetCharactor must run before any attack: it places the attacker and
 * reveals it after a delay. Attack resets the defender, computes the damage and queues a use-skill
 * action. createPlayAction sends that action type to a factory-specific play action and all other
 * types to the base map.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMapFactory : GameMap
{
	public GameBattler	attacker;
	public GameBattler	defenser;
	public GameObject FX_chuxian = null;
	
	public override int GetClassType()
	{
		return 0;
	}
	
	public override float GetHeight(int x, int z)
	{
		return 0;
	}
	
	public override void Awake()
	{
		base.Awake();

		CreateGroup("Player", DEFAULT_PLAYER_ICON, 0);
		defenser.group = CreateGroup("Enemy", DEFAULT_ENEMY_ICON, 1); 
		
		// The defender is added to the pathfinding actor list before its ID is set and its state
		// reset.
		aStar._actors.Add(defenser);
		defenser.SetID(15728640L);
		defenser.Reset();
	}

	public override void Start() 
	{
		_audioSource = GetComponent<AudioSource>();
	}

	protected override battle.PlayAction createPlayAction(battle.Action ac)
	{
		switch ((battle.ActionType)ac.type)
		{
		case battle.ActionType.ActionUseSkill:
			return new battle.PlayAction_FactoryUseSkill(this, ac as battle.SkillAction);
		}
		return base.createPlayAction(ac);
	}
	// Update is called once per frame
	public override void Update ()
	{
		// On any exception from the base update, the current play action and every queued action
		// are dropped, so the next frame starts from an empty queue.
		try {
			base.Update();
		} catch (System.Exception) {
			_pa = null;
			actions.Clear();
		}
	}
	
	public override void OnReturnToMainScene()
	{
	}
	
	// 设置角色
	public void SetCharactor(GameCharactor gc)
	{
		// The previous attacker is removed from the actor list and destroyed first, so at most one
		// attacker is registered.
		if(attacker != null)
		{
			aStar._actors.Remove(attacker);
			ObjectManager.DestroyGameObject(attacker);
			attacker = null;
		}
		attacker = gc;
		aStar._actors.Add(attacker);
		attacker.x = 1;
		attacker.y = 5;
		attacker.d = 2;
		if (FX_chuxian != null)
		{
			FX_chuxian.GetComponent<ParticleSystemActive>().ResPlayer();
		}
		// The model stays hidden until ShowCharactor turns it on 0.6 seconds later.
		attacker.gameObject.SetActive(false);
		StartCoroutine(ShowCharactor());
	}

	//等待一段时间才显示模型
	System.Collections.IEnumerator ShowCharactor()
	{
		yield return new WaitForSeconds(0.6f);
		attacker.gameObject.SetActive(true);
	}
	
	//随机选取技能
	public void AttackRandomSkill()
	{
		List<Skill> skills = new List<Skill>();
		
		Skill skill = attacker.skill1();
		skills.Add(skill);
		
		skill = attacker.skill2();
		skills.Add(skill);
		
		// The int overload of Random.Range excludes its upper bound, so this picks index 0 or 1.
		Attack(skills[Random.Range(0, skills.Count)]);
	}
	
	// 使用技能
	public void Attack(Skill skill)
	{
		// Attacks are ignored while queued actions are still playing or before SetCharactor has
		// been called.
		if(actions.Count > 0 || attacker == null) return;
		
		defenser.Reset();
		
		List<GameBattler> battlers = new List<GameBattler>();
		battlers.Add(defenser);
		
		battle.SkillResult result = new battle.SkillResult();
		result.user = attacker.GetID();
		Debug.Log(result.user);
		result.skillId = skill.id();
		result.x = attacker.x;
		result.y = attacker.y;
		// There is one Damage entry per target, in the same order as battlers, and SkillEffect
		// fills each one.
		result.damages = new battle.Damage[battlers.Count];
		for(int i = 0; i < battlers.Count; ++i)
		{
			result.damages[i] = new battle.Damage();
			battlers[i].SkillEffect(attacker, skill, result.damages[i]);
		}
		ActionUseSkill(attacker, result, null);
	}
}
