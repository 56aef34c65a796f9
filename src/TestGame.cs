/*
 * Sets up a two-battler test scene. TestGameBattler takes its stats from its own fields, gives
 * every skill slot a fresh level-1 skill of _atkSkill, and walks a path cell by cell in Update,
 * calling NotifyMoveEnd when the path ends. TestGameMap loads DataSet behind a loading panel and
 * registers the attacker and defender with IDs 10 and 20 in opposing groups. Whenever no action is
 * queued, its Update makes the attacker attack the defender, and queued actions are played through
 * createPlayAction.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class TestGameBattler : GameBattler
{
	public string 	_name;
	public int  	_level;
	public int		_star;
	public int		_quality;

	private int 	_patkCorrect;
	private int 	_matkCorrect;
	private int 	_catkCorrect;
	
	private int 	_pdmgCorrect;
	private int 	_mdmgCorrect;
	private int 	_cdmgCorrect;
	private int 	_criticalDmgCorrect;

	public int		_atkSkill;

	public int		_maxhp;
	public int		_maxen;
	public int		_maxsp;
	public int		_movement;
	public int		_atk;
	public int		_pdef;
	public int		_mdef;
	public int		_hit;
	public int		_eva;
	public int		_critical;

	string			_resource;
	string			_icon1;
	string			_icon2;

	List<battle.Node>	Path;
	float				moveTime;
	float				speed;
	Animator			anim;
	string				_ai = "move_attack";

	static int anim_idle = Animator.StringToHash("Base Layer.idle01");
	static int anim_move = Animator.StringToHash("Base Layer.move01");
	static int anim_attack = Animator.StringToHash("Base Layer.attack");
	static int anim_skill1Name = Animator.StringToHash("Base Layer.skill1");
	static int anim_skill2Name = Animator.StringToHash("Base Layer.skill2");
	static int anim_eva = Animator.StringToHash("Base Layer.eva");
	static int anim_hit = Animator.StringToHash("Base Layer.hit");

	public override int GetClassType()
	{
		return 0;
	}

	public override string name()
	{
		return _name;
	}

	public override int level()
	{
		return _level;
	}
	
	public override int star()
	{
		return _star;
	}
	
	public override int quality()
	{
		return _quality;
	}

	public override int patkCorrect()
	{
		return _patkCorrect;
	}

	public override int matkCorrect()
	{
		return _matkCorrect;
	}

	public override int catkCorrect()
	{
		return _catkCorrect;
	}

	public override int pdmgCorrect()
	{
		return _pdmgCorrect;
	}

	public override int mdmgCorrect()
	{
		return _mdmgCorrect;
	}

	public override int cdmgCorrect()
	{
		return _cdmgCorrect;
	}

	public override int criticalDmgCorrect()
	{
		return _criticalDmgCorrect;
	}

	/// <summary>
	/// Each call builds a new Skill object, and all four slots return the same skill.
	/// </summary>
	public override Skill skill1()
	{
		return new Skill(_atkSkill, 1);
	}
	public override Skill skill2()
	{
		return new Skill(_atkSkill, 1);
	}
	public override Skill skill3()
	{
		return new Skill(_atkSkill, 1);
	}
	public override Skill skill4()
	{
		return new Skill(_atkSkill, 1);
	}

	public override string resource()
	{
		return _resource;
	}
	
	public override string icon1()
	{
		return _icon1;
	}
	
	public override string icon2()
	{
		return _icon2;
	}
	
	public override string halfBody()
	{
		return string.Empty;
	}
	
	public override string AI()
	{
		return _ai;
	}

	public override int base_movement()
	{
		return 4;
	}

	public override int base_maxhp()
	{
		return _maxhp;
	}
	
	public override int base_maxen()
	{
		return _maxen;
	}
	
	public override int base_maxsp()
	{
		return _maxsp;
	}
	
	public override int base_atk()
	{
		return _atk;
	}
	
	public override int base_pdef()
	{
		return _pdef;
	}
	
	public override int base_mdef()
	{
		return _mdef;
	}
	
	public override int base_hit()
	{
		return _hit;
	}
	
	public override int base_eva()
	{
		return _eva;
	}
	
	public override int base_speed()
	{
		return 50;
	}
	
	public override int base_critical()
	{
		return _critical;
	}

	public override int base_hp_recover()
	{
		return 0;
	}

	public override int base_en_recover()
	{
		return 0;
	}

	public override int base_rage_recover()
	{
		return 0;
	}
	
	public override void Start()
	{
		base.Start();

		Path = new List<battle.Node>();	
		speed = 5;
		anim = GetComponentInChildren<Animator>();


		// Without a Level instance the battler gets no action UI, but the path and animator are
		// set up either way.
		if(Level.Instance == null)
		{
			return;
		}

		_uiAction = UIActionNew.Create();
		_uiAction.Init(this);


	}

	

	/// <summary>
	/// Path[0] is the current cell, and each direction code adds the neighbour that GetDirPosition
	/// gives from the previous cell, so path {a, b} yields three nodes. Resetting moveTime starts
	/// the first step from its beginning.
	/// </summary>
	public override void ApplyMove(int[] path)
	{
		Path = new List<battle.Node>();
		Path.Add(new battle.Node());
		Path[0].x = x;
		Path[0].y = y;

		battle.Position beginPosition = new battle.Position();
		beginPosition.x = x;
		beginPosition.y = y;
		for(int i=0;i<path.Length;i++)
		{
			battle.Position p = GetDirPosition(beginPosition, path[i]);
			battle.Node step = new battle.Node();
			step.x = p.x;
			step.y = p.y;
			Path.Add(step);
			beginPosition = p;
		}

		moveTime = 0;
	}

	

	public override void Update()
	{
		base.Update();

		if(Path.Count > 0)
		{
			if(Path.Count > 1)
			{
				// At speed 5 one step takes 0.2 seconds. The clamp makes moveTime exactly 1 at the
				// end of a step, so the equality test below matches.
				moveTime += Time.deltaTime * speed;
				moveTime = Mathf.Min(1f, moveTime);
			
				Vector3 pos1 = map.GetPosition(Path[0].x, Path[0].y);
				Vector3 pos2 = map.GetPosition(Path[1].x, Path[1].y);
				
				{
					transform.localPosition = Vector3.Lerp(
						pos1,
						pos2,
						moveTime);
					// Zeroing y before LookRotation keeps the battler upright when cell heights
					// differ.
					pos1.y = pos2.y = 0;
					transform.localRotation = Quaternion.LookRotation(
						pos2 - pos1, Vector3.up);
				}
				
				// Drops the finished start cell and moves x and y onto the reached cell. When only
				// one node is left, the walk is over.
				if(moveTime == 1)
				{
					moveTime = 0;
					Path.RemoveAt(0);
					x = Path[0].x;
					y = Path[0].y;
					
					if(Path.Count == 1)
					{
						Path.Clear();
					}
				}

				if(anim != null)
				{
					anim.SetFloat("speed", 1f);
				}
			}
			else
			{
				// A move of no steps holds only the current cell: it ends at once.
				Path.Clear();
			}
			
			// Fires only on the frame the path empties, because later frames take the else branch.
			if(Path.Count == 0)
			{
				NotifyMoveEnd();
			}
		}
		else if(anim != null)
		{
			anim.SetFloat("speed", 0f);
		}
	}

	/// <summary>
	/// Matches by substring in this order, so a name holding both attack and skill1 plays attack.
	/// Names that match none play nothing.
	/// </summary>
	public override void ActionAnimation(string name)
	{
		if(anim == null)
		{
			return;
		}
		if(name.Contains("attack"))
		{
			anim.Play(anim_attack);
		}
		else if(name.Contains("skill1"))
		{
			anim.Play(anim_skill1Name);
		}
		else if(name.Contains("skill2"))
		{
			anim.Play(anim_skill2Name);
		}
		else if(name.Contains("eva"))
		{
			anim.Play(anim_eva);
		}
		else if(name.Contains("hit"))
		{
			anim.Play(anim_hit);
		}
	}

	public override void SetEvaState(bool evaState)
	{
		if(anim != null)
		{
			anim.SetBool("eva", evaState);
		}
	}

	/// <summary>
	/// Builds a one-target result aimed at the target's cell, lets the target fill its Damage
	/// through SkillEffect, and hands the result to the map with no counterattack.
	/// </summary>
	public void Attack(GameBattler targetEnemy,  Skill skill)
	{
		List<GameBattler> targetList = new List<GameBattler>();
		targetList.Add(targetEnemy);
		
		battle.SkillResult result = new battle.SkillResult();
		result.user = GetID();
		result.skillId = skill.id();
		result.x = targetEnemy.x;
		result.y = targetEnemy.y;
		result.damages = new battle.Damage[targetList.Count];
		for(int i=0;i<targetList.Count;i++)
		{
			result.damages[i] = new battle.Damage();
			targetList[i].SkillEffect(this, skill, result.damages[i]);
		}
		map.ActionUseSkill(this, result, null);
	}
}

public class TestGameMap : GameMap
{
	[HideInInspector]
	public Terrain					terrain;

	public	TestGameBattler			attacker;
	public	TestGameBattler			defender;
	
	public float					skillWaitTime;
	
	public config_effect _fx;

	public	string					masterAddress = "192.168.1.10:80";

	public override int GetClassType()
	{
		return 0;
	}

	override public void Awake()
	{
		base.Awake();

		terrain = UnityEngine.Object.FindObjectOfType<Terrain>();
	}
	
	override public float GetHeight(int x, int z)
	{
		return 0;
	}
	
	Boolean StartOK = false;
	/// <summary>
	/// base.Start and the battler setup run only after DataSet has loaded, and the panel shows load
	/// progress meanwhile.
	/// </summary>
	public IEnumerator Start()
	{
		UIPanelLoading.Open();
		yield return StartCoroutine(DataSet.LoadDataFromFile(new DataSet.UpdateProgress(UIPanelLoading.Instance.SetValue)));
		UIPanelLoading.Close();

		base.Start();
		
		GameObject attackerGo = attacker.gameObject;

		GameObject defenderGo = defender.gameObject;
		
		// Fixed IDs; Attack writes the attacker's ID as SkillResult.user.
		attacker.SetID(10);
		attacker.group = CreateGroup("Player", GameMap.DEFAULT_PLAYER_ICON, 0);

		defender.SetID(20);
		defender.group = CreateGroup("Enemy", GameMap.DEFAULT_ENEMY_ICON, 1);

		{
			aStar._actors.Add(attacker);
			aStar._actors.Add(defender);
			
			attacker.Reset();
			defender.Reset();
			
			attackerGo.SetActive(false);
			defenderGo.SetActive(false);
		}
		
		// Update does nothing new while StartOK is false, so no attack starts before setup ends.
		StartOK = true;
		attackerGo.SetActive(true);
		defenderGo.SetActive(true);

		PlayCamp = attacker.group.id;
	}

	/// <summary>
	/// Queued actions are played first. A new attack is issued only when the queue is empty, so the
	/// attacker attacks again each time the last attack finishes playing.
	/// </summary>
	public override void Update()
	{
		if(actions.Count > 0)
		{
			base.Update();
			return;
		}

		if(StartOK)
		{
			attacker.Attack(defender, attacker.skill1());
		}
	}

	/// <summary>
	/// Action types not listed return null.
	/// </summary>
	protected override battle.PlayAction createPlayAction(battle.Action ac)
	{
		switch((battle.ActionType)ac.type)
		{
			case battle.ActionType.SKILL:
				return new battle.PlayAction_UseSkill(this, (battle.SkillAction)ac, _fx);
			case battle.ActionType.MOVE:
				return new battle.PlayAction_Move(this, (battle.MoveAction)ac);
			case battle.ActionType.WIN:
				return new battle.PlayAction_BattleResult(this, (battle.BattleResultAction)ac);
			case battle.ActionType.CHANGE_TUN:
				return new battle.PlayAction_ChangeTun(this, (battle.ChangeTunAction)ac);
		}
		return null;
	}
	
	public override void ActionUseSkill(GameBattler user, battle.SkillResult sr, battle.SkillResult countattack)
	{
		base.ActionUseSkill(user, sr, countattack);
	}

	void OnLoadFinish()
	{
		
	}

	/// <summary>
	/// Loads the Main scene asynchronously; OnLoadFinish does nothing.
	/// </summary>
	public override void OnReturnToMainScene()
	{
		Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
	}
}
