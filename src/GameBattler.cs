/*
 * Models one combat unit on a grid battle map. Subclasses supply its base stats, skills and
 * assets, and this class adds the effects of active states (kept in States, one entry per state
 * id) and of map tiles to get effective stats. A turn runs OnNewTun, then UpdateState (state
 * ticks, expiry and death report), then recovery. An attack runs Attack, then
 * GetSkillTargetBattlers and GetSkillTargetList, then SkillEffect for each target. SkillEffect
 * only fills battle.Damage records; the static ApplySkill is what later changes hp, sp, rage and
 * states from a SkillResult. The hp, sp, rage and damageAbsorb setters clamp their values. The
 * class also keeps HUD objects and state effects following the unit and saves its battle fields
 * through OnSerialize.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System;

public abstract class GameBattler:GameActor
{                 
	public List<UIDamage> DamageList = new List<UIDamage>();
	/// <summary>
	/// Position and facing recorded by ApplyMove before a move, so that ApplyBack can undo the
	/// move; they are also saved and loaded.
	/// </summary>
	public int last_x;
	public int last_y;
	public int last_d;
	
	protected string _alias;
	protected int _hp;
	protected int _sp;
	protected int _rage;
	/// <summary>
	/// Shield pool added to by each newly added state's damageAbsorb value; SkillEffect takes
	/// positive damage out of it before hp.
	/// </summary>
	protected int _damageAbsorb;
	/// <summary>
	/// Both turn flags are cleared by OnNewTun. _actionEnd is set by ApplySkill, and _moveEnd gates
	/// Back, can_move and moves after a skill.
	/// </summary>
	public bool _actionEnd;
	public bool _moveEnd;
	protected bool _spiritSkillEnd;
	protected int _group_id;
	public new UnityEngine.Animation battleCamera;
	/// <summary>
	/// Signature shared by the move-end, back-end and skill-end notifications; the argument is the
	/// battler that raised the event.
	/// </summary>
	public delegate void EventNotify(GameBattler c);
	
	public abstract string name();
	public abstract int level();
	public abstract int star();
	public abstract int quality();//品阶
	public abstract int patkCorrect(); //物攻修正
	public abstract int matkCorrect(); //魔攻修正
	public abstract int catkCorrect(); //污染攻击修正
	public abstract int pdmgCorrect(); //物理伤害修正
	public abstract int mdmgCorrect(); //魔法伤害修正
	public abstract int cdmgCorrect(); //污染伤害修正
	public abstract int criticalDmgCorrect(); //暴击伤害修正（加成）
	public abstract Skill skill1();
	public abstract Skill skill2();
	public abstract Skill skill3();
	public abstract Skill skill4();
	public abstract string resource();
	public abstract string icon1();
	public abstract string icon2();
	public abstract string AI();
	public abstract string halfBody();
	public abstract int base_maxhp();
	public abstract int base_maxen();
	public abstract int base_maxsp();
	public abstract int base_movement();
	public abstract int base_atk();
	public abstract int base_pdef();
	public abstract int base_mdef();
	public abstract int base_hit();
	public abstract int base_eva();
	public abstract int base_speed();
	public abstract int base_critical();
	public abstract int base_hp_recover();
	public abstract int base_en_recover();
	public abstract int base_rage_recover();
	
	public bool actionEnd
	{
		get {
			return _actionEnd;	
		}
	}
	
	/// <summary>
	/// True only when no active state imposes NoMove and the battler has neither moved nor ended
	/// its action this turn.
	/// </summary>
	public bool can_move
	{
		get {
			return	!ContainRestriction(config_state.eRestriction.NoMove) && 
				!_moveEnd && !actionEnd;
		}
	}
	
	/// <summary>
	/// Backing delegate for onMoveEnd; it is raised from NotifyMoveEnd, while the back-end delegate
	/// is raised from ApplyBack and the skill-end delegate from NotifySkillEnd.
	/// </summary>
	private GameBattler.EventNotify moveEndListeners;
	public event GameBattler.EventNotify onMoveEnd
	{
		add { moveEndListeners += value; }
		remove { moveEndListeners -= value; }
	}
	private GameBattler.EventNotify backEndListeners;
	public event GameBattler.EventNotify onBackEnd
	{
		add { backEndListeners += value; }
		remove { backEndListeners -= value; }
	}
	
	private GameBattler.EventNotify skillEndListeners;
	public event GameBattler.EventNotify onSkillEnd
	{
		add { skillEndListeners += value; }
		remove { skillEndListeners -= value; }
	}

	private Controller _controller;

    /// <summary>
    /// Runtime record of one applied state: its id, the turns counted since it was added or
    /// refreshed, and its spawned visual. The visual is not saved, so UpdateStateEffect has to
    /// recreate it after a load.
    /// </summary>
    public class StateInfo
    {
        public int state;
        public int tuns;
        public Transform effect;
    }

    private Dictionary<int, Transform> stateEffects;
	
	public UIActionNew _uiAction;
	public GameObject shadow;
	public GameObject groupObject;
	
	public Transform Pelvis;
	private GameObject targetFlag;

	/// <summary>
	/// While true, the controller setter drops every assignment and keeps the current controller.
	/// </summary>
	public bool lockController = false;//Controller锁住
	
	/// <summary>
	/// Destroys any existing flag first, so at most one flag exists; friend picks which of two
	/// textures is shown. The flag is a child of the HUD panel, not of this battler, so Update must
	/// move it every frame and OnDestroy must destroy it.
	/// </summary>
	public void showTargetFlag(bool friend)
	{
		if ( targetFlag != null)
		{
			GameObject.Destroy(targetFlag);
			targetFlag = null;
		}
		
		if ( friend == true)
		{
			UITexture tar = NGUITools.AddChild(UIPanelHUD.Instance.gameObject,Level.Instance.target).GetComponent<UITexture>();
			tar.mainTexture = Resources.Load<Texture>("Textures/17战斗角色-锁定蓝框");
			targetFlag = tar.gameObject;
		}
		else
		{
			UITexture tar = NGUITools.AddChild(UIPanelHUD.Instance.gameObject,Level.Instance.target).GetComponent<UITexture>();
			tar.mainTexture = Resources.Load<Texture>("Textures/17战斗角色-锁定红框");
			targetFlag = tar.gameObject;
		}

	}
	
	public void hideTargetFlag()
	{
		if ( targetFlag != null)
		{
			GameObject.Destroy(targetFlag);
			targetFlag = null;
		}
	}
	
	public Controller controller
	{
		get { return _controller; }
		set {
			if(lockController) return;//Controller锁住
			_controller=value; 
		}
	}

    public Dictionary<int, StateInfo> States = new Dictionary<int, StateInfo>();
	
	/// <summary>
	/// Invoke looks up Animation_Control by name and runs it one second after start, which
	/// refreshes the open and closed states of the map objects.
	/// </summary>
	public override void Start ()
	{
		base.Start ();      
		Invoke("Animation_Control",1.0f);
	}
	
	/// <summary>
	/// Shows the action UI again while the battler is enabled; OnDisable hides it together with the
	/// target flag.
	/// </summary>
	public virtual void OnEnable()
	{
		if ( _uiAction != null)
		{
			_uiAction.gameObject.SetActive(true);
		}
	}
	
	public virtual void OnDisable()
	{
		if ( _uiAction != null)
		{
			_uiAction.gameObject.SetActive(false);
		}
		if ( targetFlag != null)
		{
			targetFlag.SetActive(false);
		}
	}
	
	/// <summary>
	/// Destroys the HUD objects this battler created before the base cleanup runs, since the flag
	/// is parented outside this object.
	/// </summary>
	public override void OnDestroy ()
	{
		if ( _uiAction != null)
		{
			GameObject.Destroy(_uiAction.gameObject);
			_uiAction = null;
		}
		if ( targetFlag != null)
		{
			GameObject.Destroy(targetFlag);
			targetFlag = null;
		}
		base.OnDestroy ();
	}
	
	public override void Update ()
	{
		base.Update ();
		
		if ( targetFlag != null && Camera.main != null)
		{
			// Takes a point half a unit above the battler to screen space, drops the depth and
			// maps it into the UI camera's world space, so the flag sits over the unit on the HUD.
			Vector3 pos = Camera.main.WorldToScreenPoint( this.transform.position + Vector3.up * 0.5f);
			pos.z = 0;
			pos = UICamera.mainCamera.ScreenToWorldPoint( pos);
			targetFlag.transform.position = pos;
		}
		
		// Follows the animated Pelvis on x and z only; each object keeps its own height. The
		// shadow and the group marker are laid flat by the 90 degree rotation about X.
		if (this.Pelvis != null )
		{
			Vector3 pos = this.Pelvis.position;
			if ( shadow != null && shadow.activeSelf)
			{
				float y = shadow.transform.position.y;
				shadow.transform.position = new Vector3( pos.x,y,pos.z);
				shadow.transform.rotation = Quaternion.Euler( 90,0,0);
			}
			if ( groupObject != null)
			{
				float y = groupObject.transform.position.y;
				groupObject.transform.position = new Vector3( pos.x,y,pos.z);
				groupObject.transform.rotation = Quaternion.Euler( 90,0,0);
			}

			// State visuals also follow the pelvis horizontally, keeping their own height.
			foreach(GameBattler.StateInfo info in this.States.Values)
			{
				if ( info.effect != null)
				{
					float y = info.effect.position.y;
					info.effect.position = new Vector3(pos.x,y,pos.z);
				}
			}
		}
		
	}
	
	/// <summary>
	/// Only the group id is stored, and the group is looked up through map.GetGroup on every read;
	/// assigning null throws when value.id is read.
	/// </summary>
	public battle.Group group
	{
		get {
			return map.GetGroup( _group_id);
		}
		set {
			_group_id = value.id;
		}
	}
	
	public string alise
	{
		get {
			return _alias;
		}
		set {
			_alias = value;
		}
	}
	
	/// <summary>
	/// Battlers are allies exactly when their groups report the same group_id.
	/// </summary>
	public bool IsEnemy(GameBattler target)
	{
		return group.group_id != target.group.group_id;
	}
	
	/// <summary>
	/// Clamps to the range 0 to maxhp(); a NoDie restriction raises the floor to 1. Example: with
	/// maxhp 500, setting -30 gives 0, or 1 under NoDie. Setting hp to zero reports no death by
	/// itself; UpdateState does that.
	/// </summary>
	public int hp
	{
		get {
			return _hp;	
		}
		set {
			_hp = value;
			_hp = Math.Max(0, Math.Min(maxhp(),_hp));
			if ( ContainRestriction( config_state.eRestriction.NoDie))
			{
				_hp = Mathf.Max(1,_hp);
			}
		}
	}
	
	public int sp
	{
		get {
			return _sp;	
		}
		set {
			_sp = value;
			// Clamped to the range 0 to maxsp().
			_sp = Math.Max(0, Math.Min(maxsp(),_sp));
		}
	}
	
	public int rage
	{
		get {
			return _rage;	
		}
		set {
			_rage = value;
			// Clamped to the range 0 to the world-wide maximum rage.
			_rage = Math.Max(0, Math.Min(maxrage(),_rage));
		}
	}
	
	/// <summary>
	/// Floored at zero. When the pool reaches zero, every state that granted absorb is removed.
	/// RemoveState subtracts through this setter, so the cleanup can run again from inside itself;
	/// RemoveState's ContainsKey check makes an id that was already removed harmless.
	/// </summary>
	public int damageAbsorb
	{
		get {
			return _damageAbsorb;	
		}
		set {
			_damageAbsorb = value;
			_damageAbsorb = Math.Max(_damageAbsorb, 0);
			if ( _damageAbsorb == 0)
			{
				remove_states_da();
			}
		}
	}
	
	/// <summary>
	/// Copies the keys first, because RemoveState changes States and would break an enumeration of
	/// it. hp and sp are refilled only after the states are gone, so maxhp no longer includes state
	/// bonuses. The fields are written directly, so the NoDie floor and the absorb cleanup do not
	/// run.
	/// </summary>
	public void Reset()
	{
        List<int> total = new List<int>();
        
        total.AddRange(States.Keys);
		
		for(int i=0; i<total.Count; i++)
		{
			RemoveState(total[i]);
		}
        States = new Dictionary<int, StateInfo>();
		_hp = maxhp();
		_sp = maxsp();
		_rage = 0;
		_damageAbsorb = 0;
	}
	
	/// <summary>
	/// Each state adds a fraction of the base value plus a flat amount, so fractions do not
	/// compound. Example: base 1000, maxhpF 0.1, maxhpPlus 50 gives 1150.
	/// </summary>
	public int maxhp()
	{
		int baseValue = base_maxhp();
		int value = baseValue;
		
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += (int) (baseValue * state.maxhpF) + state.maxhpPlus;	
		}
		
		return Mathf.Max(value,0);		
	}
	
	public int maxsp()
	{
		return Mathf.Max( base_maxsp(),0);
	}
	
	/// <summary>
	/// The same world-configured cap applies to every battler.
	/// </summary>
	public int maxrage()
	{
		return DataSet.world.battler_max_rage;
	}
	
	/// <summary>
	/// Sums only the flat movePlus of each state and floors the total at 0.
	/// </summary>
	public int movement()
	{
		int value = base_movement();
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.movePlus;
		}	
    
		return Mathf.Max(0,value);
	}

	public int hp_recover()
	{
		return Mathf.Max( base_hp_recover(),0);
	}
	
	public int en_recover()
	{
		return Mathf.Max( base_en_recover(),0);
	}
	
	public int rage_recover()
	{
		return Mathf.Max( base_rage_recover(),0);
	}

	/// <summary>
	/// The map tile bonus is added to the base before the state fractions are applied, so atkF also
	/// scales the tile bonus. Example: base 200, tile bonus 20, atkF 0.5 gives 220 + 110 = 330.
	/// </summary>
	public int atk()
	{
        int plusValue = AddBattleMapBaseBuff(true,false,false,false);
		int baseValue = base_atk() + plusValue;
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += (int)(baseValue * state.atkF) +  state.atkPlus;
		}
		
		return Mathf.Max( value,0);
	}
	
	/// <summary>
	/// Only flat state bonuses apply. SkillEffect divides defence by 10000, so 3000 means a 30%
	/// reduction; the tile bonus is scaled by 10000 to match.
	/// </summary>
	public int pdef()
	{
        int plusValue = AddBattleMapBaseBuff(false,true,false,false);
		int baseValue = base_pdef() + plusValue;
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value +=  state.pdefPlus;
		}
		
		return Mathf.Max( value,0);
	}
	
	public int mdef()
	{
        int plusValue = AddBattleMapBaseBuff(false,false,true,false);
		int baseValue = base_mdef() + plusValue;
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.mdefPlus;
		}
		
		return Mathf.Max( value,0);
	}
	
	/// <summary>
	/// Summed state damage factors, clamped to the range -1 to 1. SkillEffect multiplies hit damage
	/// by (1 - damagef), so 1 cancels hit damage and -1 doubles it.
	/// </summary>
	public float damagef()
	{
		float value = 0;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.damageF;
		}
		
		return  Math.Max( Math.Min( value, 1),-1);	
	}
	
	public int hit()
	{
		int baseValue = base_hit();
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.hitPlus;
		}
		
		return Mathf.Max( value,0);
	}
	
	/// <summary>
	/// Not floored at zero; a negative total raises the hit chance, because SkillEffect subtracts
	/// eva from it.
	/// </summary>
	public int eva()
	{
		int baseValue = base_eva();
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.evaPlus;
		}
		
		return	value;
	}
	
	public int speed()
	{
		int baseValue = base_speed();
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
		}
		return value;
	}
	
	/// <summary>
	/// Measured out of 10000 by SkillEffect's roll, so 1500 means a 15% critical chance.
	/// </summary>
	public int critical()
	{
		int baseValue = base_critical();
		int value = baseValue;
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			value += state.criticalPlus;
		}
		
		return Mathf.Max( value,0);
	}
	
	/// <summary>
	/// A state id of 0 adds nothing. While a NoDebuff restriction is active, states of type 0 are
	/// refused. Adding a state that is already present resets its turn count to 0 and returns
	/// early, so it spawns no second visual and adds no absorb again.
	/// </summary>
	public void AddState(int stateId)
	{
		if ( stateId == 0 ) 
		    return;

        if (ContainRestriction(config_state.eRestriction.NoDebuff) && DataSet.GetState(stateId).type == 0 )
        {
            return;
        }
        if ( States.ContainsKey( stateId))
        {
            States[stateId].tuns = 0;
            return;
        }
        else
        {
            StateInfo info = new StateInfo();
            info.state = stateId;
            info.tuns = 0;
            States[stateId] = info;
            
            config_state state = DataSet.GetState( stateId);
            // The visual is spawned at the battler's grid cell and then reparented with its local
            // transform reset, so it moves with the battler; a null result is only logged.
            info.effect = map.PlayFx( state.fx, x, y);
            if ( info.effect != null)
            {
                info.effect.parent = this.transform;
                info.effect.localPosition = Vector3.zero;
                info.effect.localScale = Vector3.one;
                info.effect.localRotation = Quaternion.identity;
            }
            else
            {
                Debug.Log(state.id + " Not fx For " + state.fx);
            }
        }
		// Reached only for newly added states; the field is written directly, so no clamp runs
		// here.
		_damageAbsorb +=  DataSet.GetState( stateId).damageAbsorb;


	}

    /// <summary>
    /// Spawns a visual for every state that has none, such as the states rebuilt by OnSerialize,
    /// using the same reparenting as AddState.
    /// </summary>
    protected void UpdateStateEffect()
    {
        foreach (var item in States)
        {
            if (item.Value.effect == null)
            {
                config_state state = DataSet.GetState(item.Key);
                item.Value.effect = map.PlayFx(state.fx, x, y);
                if (item.Value.effect != null)
				{
                    item.Value.effect.parent = this.transform;
                    item.Value.effect.localPosition = Vector3.zero;
                    item.Value.effect.localScale = Vector3.one;
                    item.Value.effect.localRotation = Quaternion.identity;
                }
                else
                {
                    Debug.Log(state.id + " Not fx For " + state.fx);
                }
                
            }
        }
    }

    /// <summary>
    /// Ignores ids that are not present. It destroys the visual, drops the entry and takes back the
    /// state's absorb through the setter. If the pool then reaches zero, the remaining absorb
    /// states are removed as well.
    /// </summary>
    public void RemoveState(int stateId)
    {
        if (States.ContainsKey(stateId))
        {
            var info = States[stateId];
            if (info.effect != null)
            {
                GameObject.Destroy(info.effect.gameObject);
            }
            States.Remove(stateId);
            damageAbsorb -= DataSet.GetState(stateId).damageAbsorb;
        }
    }
	
	/// <summary>
	/// A battler at 0 hp is skipped entirely, so its turn flags stay as they were. Steps: clear the
	/// flags, tick the states, then give the base rage gain, hp regeneration, rage regeneration and
	/// the per-turn tile hp bonus, each through a clamping setter.
	/// </summary>
	public void OnNewTun()
	{
		if ( hp != 0)
		{
			_actionEnd = false;
			_moveEnd = false;
			
			UpdateState();
			// A state tick that killed the battler has reported its death: nothing more is added.
			if ( hp == 0)
			{
				return;
			}
	
			rage += DataSet.world.battler_default_get_rage;
			
			hp += hp_recover();
			rage += rage_recover();
			
			int turnBuff =0;
			// Only the hp kind of per-turn tile bonus is requested here.
			turnBuff = AddBattleMapTurnBuff(false,false,false,true);
			hp += turnBuff;
			battle.Damage buffdmg = null;
			buffdmg = new battle.Damage(); 
			// Damage records treat positive hp as a loss, so the gain is stored negated. Example:
			// a tile bonus of 40 becomes a Cure popup with hp -40.
			if(turnBuff>0)
			{
				buffdmg.flag = battle.DamageType.Cure;
			}
			else
			{
				buffdmg.flag = battle.DamageType.Damage;
			}
			buffdmg.hp = 0-turnBuff;
			UIDamage buffui = UIDamage.Create();
			if ( buffui != null)
			{
				buffui.SetDamage(this,buffdmg);
			}		
			
			turnBuff =0;
			battle.Damage healdmg = null;
			healdmg = new battle.Damage(); 
			healdmg.flag = battle.DamageType.Cure;
			// The regeneration popup uses the same sign rule: a negative hp value flagged as Cure.
			healdmg.hp = 0-hp_recover();
			UIDamage heal = UIDamage.Create();
			if ( heal != null)
			{
				heal.SetDamage(this,healdmg);
			}		

		}
	}
	
	/// <summary>
	/// First pass: applies each state's per-turn effect. A positive args deals damage and zero or
	/// less heals. For HP_PERCENT, args is in 1/10000 of maxhp, so args 500 with maxhp 2000 deals
	/// 100.
	/// </summary>
	public void UpdateState()
	{           
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			battle.Damage dmg = null;
			if ( state.autoSkill == config_state.AutoSkillType.HP)
			{
				dmg = new battle.Damage();
				dmg.flag = (state.args <= 0) ? battle.DamageType.Cure : battle.DamageType.Damage;
				dmg.hp = state.args;
			}
			else if ( state.autoSkill == config_state.AutoSkillType.EN)
			{
				dmg = new battle.Damage();
				dmg.flag = (state.args <= 0) ? battle.DamageType.Cure : battle.DamageType.Damage;
				dmg.en = state.args;
			}
			else if ( state.autoSkill == config_state.AutoSkillType.HP_PERCENT)
			{
				dmg = new battle.Damage();
				dmg.flag = (state.args <= 0) ? battle.DamageType.Cure : battle.DamageType.Damage;
				dmg.hp = (int)((state.args/10000f) * this.maxhp());
			}
			
			if ( dmg != null)
			{
				UIDamage damage = UIDamage.Create();
				if ( damage != null)
				{
					damage.SetDamage(this,dmg);
				}
				// Subtracting through the setters keeps the clamps and the NoDie floor.
				this.hp -= dmg.hp;
				this.sp -= dmg.sp;
			}
		}			

        // Second pass: counts a turn for each state and collects the expired ones. Removal is
        // deferred because RemoveState changes the dictionary. With holdTuns 2, a state is removed
        // on the second tick after it was added or refreshed.
        List<StateInfo> remove = new List<StateInfo>();
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			info.tuns = info.tuns + 1;   
			config_state state = DataSet.GetState( info.state);
			if ( info.tuns >= state.holdTuns)
			{
				remove.Add(info);				
			}
		}
		foreach(GameBattler.StateInfo r in remove)
		{
			RemoveState(r.state);	
		}

        // Checked after expiry; map.OnBattlerDie receives no killer for deaths caused by ticks.
        if (hp == 0)
        {
            map.OnBattlerDie(null, this);
            return;
        }
		
	}

	/// <summary>
	/// True when any active state carries the given restriction.
	/// </summary>
	private bool ContainRestriction(config_state.eRestriction res)
	{
		foreach( int state in this.States.Keys)
		{
			config_state s = DataSet.GetState( state);
			if ( s.ContainRestriction(res))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects the ids first and removes them afterwards, so the dictionary is not changed while
	/// it is being enumerated; the same pattern is used in the three removal helpers below.
	/// </summary>
	private void remove_states_da()
	{
		List<int> remove = new List<int>();
		foreach(GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState(info.state);
			if ( state.damageAbsorb > 0)
			{
				remove.Add(info.state);
			}
		}
		foreach( int state in remove)
		{
			RemoveState( state);
		}
	}

	/// <summary>
	/// ApplySkill calls this when a hit costs hp or absorb.
	/// </summary>
	public void remove_states_shock()
	{
		List<int> remove = new List<int>();
		foreach( GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			if ( state.releaseCondition == (int)config_state.ReleaseCondition.Shock ) //受伤自动解除
			{
				remove.Add( info.state);
			}
		}
		foreach( int s in remove)
		{
			RemoveState( s);
		}
	}

	/// <summary>
	/// ApplySkill calls this on the user when the skill ends its action.
	/// </summary>
	public void remove_states_attack()
	{
		List<int> remove = new List<int>();
		foreach( GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			if ( state.releaseCondition == (int)config_state.ReleaseCondition.Attack) //攻击时自动解除
			{
				remove.Add( info.state);
			}
		}
		foreach( int s in remove)
		{
			RemoveState( s);
		}
	}
	
	/// <summary>
	/// ApplySkill calls this when the attack was dodged.
	/// </summary>
	public void remove_states_eva()
	{
		List<int> remove = new List<int>();
		foreach( GameBattler.StateInfo info in this.States.Values)
		{
			config_state state = DataSet.GetState( info.state);
			if ( state.releaseCondition == (int)config_state.ReleaseCondition.Eva)
			{
				remove.Add( info.state);
			}
		}
		foreach( int s in remove)
		{
			RemoveState( s);
		}
	}
	
	/// <summary>
	/// Computes what the user's skill does to this battler and writes it into sr without changing
	/// any stats. Skill type 0 uses the physical corrections and pdef, type 1 the magic ones and
	/// mdef, and type 2 its own corrections; type 2 ignores defence and always hits.
	/// </summary>
	public void SkillEffect(GameBattler user,Skill skill,battle.Damage sr)
	{
        Debug.Log("伤害效果与伤害计算");
        int atk_plus = skill.type() == 0 ? user.patkCorrect() : skill.type() == 1 ? user.matkCorrect() : user.catkCorrect();
		int dmg_plus = skill.type() == 0 ? user.pdmgCorrect() : skill.type() == 1 ? user.mdmgCorrect() : user.cdmgCorrect();
		float atk_def = skill.type() == 0 ? this.pdef() : this.mdef();
		// Base amount. Example: atkFactor 1.5, atk 200, atk correction 20, atkPlus 30 and
		// maxhpFactor 0 give 1.5 * 220 + 30 = 360.
		int value = (int)(skill.atkFactor() * (user.atk() + atk_plus) + skill.atkPlus() + this.maxhp() * skill.maxhpFactor());

		bool true_damage = skill.type() == 2;
		
		// Critical chance out of 10000, taken from the user's critical().
		bool critical = UnityEngine.Random.value * 10000 < user.critical();
		if ( critical)
		{
			// A critical multiplies by the world rate, and the flat critical bonus is added only
			// to positive amounts, so heals do not get it.
			value = (int)( value * DataSet.world.battle_critical_damage_rate);	
			if (value > 0){
				value += user.criticalDmgCorrect();
			}
		}			
		// Random spread around the amount: with spread 0.2 the factor is between 0.9 and 1.1, so
		// 360 becomes 324 to 396.
		value = (int)( value * ( 1 + (0.5f - UnityEngine.Random.value )* skill.spread()));
		          
		bool goodHit =	skill.type() == 2 ||						//技能伤害类型为真实伤害
			user.ContainRestriction(config_state.eRestriction.MustHit) ||					//Buff:精准射击、弱点发现
			this.ContainRestriction(config_state.eRestriction.NoEvade);						//Debuff:精准定位、破绽
		
		// If this battler (the target) has Miss, or MissMagic for non-physical skills, every hit
		// that is not guaranteed fails.
		bool canMiss = ContainRestriction( (skill.type() == 0) ? config_state.eRestriction.Miss : config_state.eRestriction.MissMagic);
		
		// Hit roll out of 10000. Example: hitCorrect 0, hit 9000, equal levels and eva 1500 give a
		// 75% chance; each level of difference shifts it by the world's per-level correction.
		bool isHit = goodHit  ||
						(!canMiss && UnityEngine.Random.value * 10000 <  skill.hitCorrect() + user.hit() + (user.level()-level()) * DataSet.world.battle_level_hit_correct - this.eva());

		if ( true_damage == false)
		{
			// Defence reduction is capped at 90%: 3000 defence cuts 30%, and 12000 still cuts only
			// 90%.
			float df = Math.Max(Math.Min(atk_def/10000,0.9f),0);
			value = (int)( value * (1- df));							//防御减伤
			// The correction is added before the hit check, so a miss still zeroes it.
			value += dmg_plus;                                          //伤害修正
			if (isHit)
			{
				value = (int)( value * (1 - this.damagef()) );			//Buff:盾护、迅捷等 Debuff:破防、破绽	
                if (this.ContainRestriction(config_state.eRestriction.Unyielding))      //Buff:怨毒
				{
					// Under Unyielding, a hit takes at most 10 hp.
					value = Mathf.Min( value,10);
				}
			}
			else
			{
				value = 0;
			}
		}
		else
		{
			// True damage gets only the correction: no defence, no damagef, no Unyielding cap and
			// no miss.
			value += dmg_plus;                                          //伤害修正
		}
		
		// State chances are rolled whether or not the attack hit, but ApplySkill skips Eva
		// results, so the added states only take effect on hits and cures.
		if ( skill.statePlus1() != 0 )
		{
			if ( UnityEngine.Random.value < skill.prob1())
			{
				int state = skill.statePlus1();
				sr.statePlus.Add( state);
			}
		}
		
		if ( skill.statePlus2() != 0 )
		{
			if ( UnityEngine.Random.value < skill.prob2())
			{
				sr.statePlus.Add( skill.statePlus2());
			}
		}	
		
		// Absorb is used only against positive damage: with absorb 50 and damage 120, sr.absorb is
		// 50 and sr.hp is 70.
		if ( value > 0 )
		{
			sr.absorb = Mathf.Min( this.damageAbsorb, value);
			value -= sr.absorb;
		}
		sr.hp = value;
		sr.en = skill.en_damage();
		sr.rage = skill.rage_damage();
		sr.sp = skill.sp_damage();
		sr.target = GetID();
					
		// A negative amount is always flagged Cure. Otherwise, misses are flagged Eva and hits are
		// Damage or Critical, including hits of zero.
		if ( value < 0)
		{
			sr.flag = battle.DamageType.Cure;
		}
		else
		{
			if ( isHit)
			{
				if (critical)
				{
					sr.flag = battle.DamageType.Critical;
				}
				else
				{
					sr.flag = battle.DamageType.Damage;
				}

			}
			else
			{
				sr.flag = battle.DamageType.Eva;
			}
		}
	}
	
	/// <summary>
	/// Reads and writes the same keys. Missing keys keep the current value, except alias and
	/// group_id, which fall back to an empty string and 0. Fields are written directly, without
	/// clamps. States are rebuilt without visuals and without spawning effects.
	/// </summary>
	public override void OnSerialize (bool load, Serialize owner, Document.SNode node)
	{
		base.OnSerialize (load, owner, node);
		
		if ( load == true)
		{
			last_x = node.get("last_x",last_x);
			last_y = node.get("last_y",last_y);
			last_d = node.get("last_d",last_d);
				
			_hp = node.get("hp",_hp);
			_sp = node.get("sp",_sp);
			_rage = node.get("rage",_rage);
			_damageAbsorb = node.get("damageAbsorb",_damageAbsorb);
			_alias = node.get("alias",string.Empty);
			_spiritSkillEnd = node.get("spiritSkillEnd",_spiritSkillEnd);
			_actionEnd = node.get("actionEnd",_actionEnd);
			_moveEnd = node.get("moveEnd",_moveEnd);
			_group_id = node.get("group_id",0);
			
			Document.SNode[] states = node.getChildren("states");
            States.Clear();
			for( int i=0; i<states.Length; i++)
			{
				StateInfo info = new StateInfo();
				info.state = states[i].get("state",0);
				info.tuns = states[i].get("tuns",0);
				States[info.state] = info;
			}
			
		}
		else
		{
			node.put("last_x",last_x);
			node.put("last_y",last_y);
			node.put("last_d",last_d);
				
			node.put("hp",_hp);
			node.put("sp",_sp);
			node.put("rage",_rage);
			node.put("damageAbsorb",_damageAbsorb);
			node.put("alias",_alias);
			node.put("spiritSkillEnd",_spiritSkillEnd);
			node.put("actionEnd",_actionEnd);
			node.put("moveEnd",_moveEnd);
			node.put("group_id",_group_id);
			
			Document.SNode[] states = node.putChildren("states",States.Count);
			int i=0;
            foreach (KeyValuePair<int, StateInfo> state in this.States)
			{
				states[i].put("state",state.Value.state);
				states[i].put("tuns",state.Value.tuns);
				i++;
			}
		}
	}
	
	/// <summary>
	/// The range string is a list of offsets written as "x,y|x,y". The pattern points along +y, is
	/// rotated toward the caster-to-target direction, and is then moved onto the target cell.
	/// Malformed entries throw from int.Parse.
	/// </summary>
	public List<battle.Position> GetSkillTargetList(int targetx,int targety,Skill skill)
	{
		battle.Position offset = new battle.Position();
		offset.x = targetx - this.x;
		offset.y = targety - this.y;
		
		battle.Position center = new battle.Position();
		center.x = targetx;
		center.y = targety;

		// The diagonals split the caster-to-target offset into four facings that match
		// GetDirPosition (0 +y, 1 +x, 2 -y, 3 -x). For example, (3,1) gives 1; a zero offset meets
		// no branch and stays at 0.
		int dir = 0;
		if ( offset.x >= offset.y && offset.x + offset.y > 0)
		{
			dir = 1;
		}
		else if ( offset.x < offset.y && offset.x + offset.y > 0)
		{
			dir = 0;
		}
		else if ( offset.x > offset.y && offset.x + offset.y <= 0)
		{
			dir = 2;
		}	
		else if ( offset.x <= offset.y && offset.x + offset.y < 0)
		{
			dir = 3;
		}
	


		string[] ranges = skill.range().Split(new char[]{'|'});
		List<battle.Position> list = new List<battle.Position>();
		for( int i=0; i<ranges.Length; i++)
		{
			string[] pair = ranges[i].Split(new char[]{','});
			battle.Position p = new battle.Position();
			p.x = int.Parse(pair[0]);
			p.y = int.Parse(pair[1]);
			list.Add(p);
		
			switch( dir)
			{
			// Rotates the pattern: for facing 1, (0,1) becomes (1,0); for facing 3, (x,y) becomes
			// (-y,x), so (0,1) becomes (-1,0); facing 2 mirrors both axes.
			case 1:
			{
				int tx = p.x;
				p.x = p.y;
				p.y = -tx;
				break;
			}
			case 2:
			{
				p.x = -p.x;
				p.y = -p.y;
				break;
			}
			case 3:
			{
                int tx = p.x;
				p.x = -p.y;
				p.y = tx;
				break;
			}
			case 0:
			default:
			{
				break;
			}
			}
			
			p.x += center.x;
			p.y += center.y;
		}
		
		return list;
	}

	public void Wait()
	{
		map.ActionWait(this);
	}

	public void Move(int[] path)
	{
		map.ActionMove(this,path);
	}

	/// <summary>
	/// Undoing a move is requested only if the battler has moved this turn.
	/// </summary>
	public void Back()
	{
		if ( this._moveEnd)
		{
			map.ActionBack(this);
		}
	}

	/// <summary>
	/// For Enemy and Party skills, collects the battlers on each pattern cell whose allegiance
	/// matches; a battler is added once for every pattern cell that holds it. Self returns only
	/// this battler. Every other type scans all map actors for AllEnemy or AllParty. hp is not
	/// checked here.
	/// </summary>
	public List<GameBattler> GetSkillTargetBattlers(int targetx,int targety,Skill skill)
	{
		List<GameBattler> battlers = new List<GameBattler>();
		if ( skill.target() == (int)config_skill.TargetType.Enemy || skill.target() == (int)config_skill.TargetType.Party)
		{
			List<battle.Position> list = this.GetSkillTargetList( targetx, targety,skill);
	
			for( int i=0; i<list.Count; i++)
			{
				List<GameActor> actors = map.aStar.FindActor( list[i].x, list[i].y);
				foreach( GameActor a in actors)
				{
					if ( a is GameBattler)
					{
						GameBattler battle = (GameBattler)a;
						if ( battle.IsEnemy( this) && skill.target() == (int)config_skill.TargetType.Enemy)
						{
							battlers.Add(battle);
						}
						else if ( battle.IsEnemy(this) == false && skill.target() == (int)config_skill.TargetType.Party)
						{
							battlers.Add( battle);
						}	
					}
				}
			}
		}
		else if ( skill.target() == (int)config_skill.TargetType.Self)
		{
			battlers.Add(this);
		}
		else
		{
			foreach( GameActor a in map.aStar.actors)
			{
				if ( a is GameBattler)
				{
					GameBattler battle = (GameBattler)a;
					if ( battle.IsEnemy( this) && skill.target() == (int)config_skill.TargetType.AllEnemy)
					{
						battlers.Add(battle);
					}
					else if ( battle.IsEnemy(this) == false && skill.target() == (int)config_skill.TargetType.AllParty)
					{
						battlers.Add( battle);
					}	
				}
			}
		}
		return battlers;
	}

	public void Attack(int targetx,int targety,Skill skill,bool forceNoCA )
	{
		List<GameBattler> battlers = GetSkillTargetBattlers( targetx, targety, skill);
		// An empty target list is only logged; the action still goes to the map, with an empty
		// damage array.
		if ( battlers.Count == 0)
		{
			Debug.Log("Skill no target");
		}
		battle.SkillResult sr = new battle.SkillResult();
		sr.user = GetID();
		sr.skillId = skill.id();
		sr.x = targetx;
		sr.y = targety;
		
		// Under DoubleHit, a physical skill resolves twice, cycling through the targets: with
		// targets A and B the order is A, B, A, B. Each result is rolled separately against stats
		// that have not yet been changed.
		if ( skill.type() == 0 && ContainRestriction( config_state.eRestriction.DoubleHit))
		{

			sr.damages = new battle.Damage[battlers.Count*2];
			for( int n=0; n<sr.damages.Length; n++)
			{
				sr.damages[n] = new battle.Damage();
				battlers[ n% battlers.Count].SkillEffect(this, skill,sr.damages[n]);
				Debug.Log( sr.damages[n]);
			}
		}	
		else
		{
			sr.damages = new battle.Damage[battlers.Count];
			for( int i=0; i<battlers.Count; i++)
			{
				sr.damages[i] = new battle.Damage();
				battlers[i].SkillEffect(this, skill,sr.damages[i]);
			}
		}
		
		// A counterattack is considered only if the first target would survive the first damage
		// entry: for example hp 100 against 60 damage. The counter skill comes from that target's
		// controller, and a null skill means no counter.
		if (forceNoCA == false && skill.cant_counterattack() == 0 && battlers.Count > 0 && battlers[0].hp > sr.damages[0].hp)
		{
			battle.SkillResult csr = new battle.SkillResult();
			Skill caSkill =	battlers[0].controller.GetUsefulCounterAttackSkill(this);
			if ( caSkill != null)
			{
				csr.user = battlers[0].GetID();
				csr.skillId = caSkill.id();
				csr.x = this.x;
				csr.y = this.y;
				List<GameBattler> caBattlers = battlers[0].GetSkillTargetBattlers( this.x, this.y,caSkill);
				// With the world flag off, the counter skill resolves against its normal targets
				// around the attacker's cell; with it on, the attacker is its only target.
				if ( DataSet.world.battler_counter_attack_one_target == false)
				{
					csr.damages = new battle.Damage[caBattlers.Count];
					
					for( int i=0; i<caBattlers.Count; i++)
					{
						csr.damages[i] = new battle.Damage();
						caBattlers[i].SkillEffect( battlers[0], caSkill,csr.damages[i]);
					}
				}
				else
				{
					csr.damages = new battle.Damage[1];
					csr.damages[0] = new battle.Damage();
					this.SkillEffect( battlers[0], caSkill,csr.damages[0]);
				}
				
				map.ActionUseSkill(this, sr, csr); 
				return;
			}
		}
		
		
		map.ActionUseSkill(this, sr, null); 
	}

	/// <summary>
	/// Does nothing, without logging, when the target cell is out of the skill's range.
	/// </summary>
	public void Attack(int targetx,int targety,Skill skill)
	{
		int distance = battle.BattleAStar.Distance(targetx, targety,this.x,this.y);
		if ( skill.is_in_distance(distance) == false)
			return;
		
		Attack(targetx,targety,skill,false);
	}

	public virtual void ActionAnimation(string animName)
	{
		
	}
	
	/// <summary>
	/// Costs are negative amounts added to the pool, so sp 20 with costSp -30 totals -10 and fails.
	/// NoSkill blocks type 1 skills, NoAttack blocks type 0, and type 2 is blocked by neither.
	/// </summary>
	public bool skill_can_use(Skill skill)
	{
		if ( skill.valid == false)
			return false;
		if ( skill.costSp() + sp < 0)
			return false;
		
		if ( skill.costRage() + rage < 0)
			return false;
		if ( skill.learn() == false)
			return false;
		if ( skill.type() == 1 && ContainRestriction( config_state.eRestriction.NoSkill))
			return false;
		if ( skill.type() == 0 && ContainRestriction( config_state.eRestriction.NoAttack))
			return false;
		if ( skill.cant_use_after_move() == 1 && this._moveEnd == true)
			return false;

		return true;
	}
	
	public bool skill_can_use(Skill skill,GameBattler target)
	{
	
		int distance = battle.BattleAStar.Distance(this,target);
		if ( skill_can_use(skill) && 
			skill.is_in_distance(distance) && GoodSkillTarget( target,skill))
			return true;
		return false;
	}
	
	/// <summary>
	/// A target at 0 hp is never valid, and unknown target types return false.
	/// </summary>
	public bool GoodSkillTarget(GameBattler target,Skill skill)
	{
		if (target.hp == 0)
			return false;
		switch( (config_skill.TargetType) skill.target() )
		{
		case config_skill.TargetType.Enemy:
		case config_skill.TargetType.AllEnemy:
			return IsEnemy( target);
		case config_skill.TargetType.Party:
		case config_skill.TargetType.AllParty:
			return !IsEnemy( target);
		case config_skill.TargetType.Self:
			return target == this;
		default:
			return false;
		}
	}
	
	/// <summary>
	/// Tries skill2 before skill1; skill3 and skill4 are never considered here.
	/// </summary>
	public Skill GetUsefullSkill( GameBattler target)
	{
		if ( skill_can_use( skill2(),target) )
			return skill2();
		
		if ( skill_can_use( skill1(),target))
			return skill1();
		
		return null;
	}

	public battle.Position GetDirPosition(battle.Position start,int dir)
	{
		battle.Position p = new battle.Position();
		// A negative dir gives a negative remainder, matches no case and returns p unset.
		int n = dir % 4;
		switch(n)
		{
		case 0:
		{
			p.x = start.x;
			p.y = start.y+1;
			break;
		}
		case 1:
		{
			p.x = start.x+1;
			p.y = start.y;
			break;
		}
		case 2:
		{
			p.x = start.x;
			p.y = start.y-1;
			break;
		}
		case 3:
		{
			p.x = start.x-1;
			p.y = start.y;
			break;
		}
		}
		return p;
	}
	
	/// <summary>
	/// Runs only when someone is listening; the map object animations are refreshed before the
	/// listeners run, and only when a BattleMapBuffSet exists.
	/// </summary>
	protected void NotifyMoveEnd()
	{
		if ( moveEndListeners != null) 
		{
            if (BattleMapBuffSet.Instance != null)
            {
                Animation_Control();
            }
            moveEndListeners(this);
		}
	}
	
	protected void NotifySkillEnd()
	{
		if ( skillEndListeners != null) 
		{
			skillEndListeners(this);
		}
	}
	
	/// <summary>
	/// The base version only records where the battler was; overrides do the movement.
	/// </summary>
	public virtual void ApplyMove(int[] path)
	{
		last_x = x;
		last_y = y;
		last_d = d;
	}

	/// <summary>
	/// Restores the recorded cell and facing and clears _moveEnd so the battler can move again
	/// before the listeners are told.
	/// </summary>
	public virtual void ApplyBack()
	{
		x = last_x;
		y = last_y;
		d = last_d;
		_moveEnd = false;
		OnDataChanged();
		if ( backEndListeners != null)
		{
			backEndListeners(this);
		}
	}

	public virtual void SetEvaState(bool evaState)
	{
		
	}

	/// <summary>
	/// Only steps along one axis have a direction; the same cell or a diagonal step is logged and
	/// returns -1.
	/// </summary>
	public static int GetDir(battle.Position start,battle.Position target)
	{
		int dir = -1;
		if ( target.x == start.x)
		{
			if ( target.y > start.y)
			{
				dir = 0;
			}
			else if ( target.y < start.y)
			{
				dir = 2;
			}
		}
		else if ( target.y == start.y)
		{
			if ( target.x > start.x)
			{
				dir = 1;
			}
			else if ( target.x < start.x)
			{
				dir = 3;
			}
		}
		if ( dir == -1)
		{
			Debug.LogError("Unknow Dir");
			return dir;
		}
		return dir % 4;
	}

	/// <summary>
	/// A path of n nodes gives n - 1 step directions, which GetPathList turns back into nodes.
	/// </summary>
	public static int[] GetMoveDirList(List<battle.Node> path)
	{
		List<int> list = new List<int>();
		for( int i=1; i<path.Count; i++)
		{
			battle.Position p = new battle.Position();
			p.x = path[i-1].x;
			p.y = path[i-1].y;
			battle.Position n = new battle.Position();
			n.x = path[i].x;
			n.y = path[i].y;
			
			list.Add( GetDir(p,n));
		}
		return list.ToArray();
	}

	/// <summary>
	/// Rebuilds the nodes from the current cell, including the start cell. Example: from (2,3), the
	/// directions [1,1,0] give (2,3), (3,3), (4,3), (4,4).
	/// </summary>
	public List<battle.Node> GetPathList(int[] path)
	{
		List<battle.Node> list = new List<battle.Node>();
		list.Add( new battle.Node());
		list[0].x = x;
		list[0].y = y;
		
		battle.Position cur =new battle.Position();
		cur.x = x;
		cur.y = y;
		for( int i=0; i<path.Length; i++)
		{
			battle.Position next = GetDirPosition(cur,path[i]);
			
			battle.Node n = new battle.Node();
			n.x = next.x;
			n.y = next.y;
			list.Add(n);
			cur = next;
		}
		return list;
	}

	/// <summary>
	/// The AI string takes the form "kind|argument". An empty string falls back to AIController.
	/// SkillListAI needs a second part that Util.ToObject can parse. Any exception, including a
	/// missing argument, is caught and logged with the battler's name.
	/// </summary>
	public void BindAI()
	{
		try{
			string[] args = AI().Split(new char[]{'|'});
			
			if ( args.Length > 0 && args[0] != null)
			{
				if ( args[0] == "stop_attack") 
				{
					int rage = 0;
					if ( args.Length > 1)
					{
						// Optional integer passed to StopAIController; it defaults to 0.
						rage = int.Parse( args[1]);
					}
					StopAIController controller = new StopAIController(rage);	
					controller.Bind(this);
				}
				else if ( args[0] == "SkillListAI")
				{
					SkillListAIController controller = new SkillListAIController( Util.ToObject<List<SkillList> >(args[1]).ToArray());	
					controller.Bind(this);
				}
				else
				{
					AIController controller = new AIController();
					controller.Bind(this);
				}
			}
			else
			{
				AIController controller = new AIController();
				controller.Bind(this);
			}
		}catch( System.Exception e)
		{
			Debug.LogError("BindAI Error battler Name " + name() + " " +   e.Message);
		}
	}
	
	/// <summary>
	/// Applies the attack first and then the counterattack; a counterattack with skillId 0 is
	/// skipped.
	/// </summary>
	public void ApplySkill( battle.SkillAction action)
	{
		if (action.attack != null)
		{
			ApplySkill(action.attack,false);
		}
		if ( action.counterattack != null && action.counterattack.skillId != 0)
		{
			ApplySkill( action.counterattack,true);
		}
	}

	/// <summary>
	/// Applies a resolved result. Skills that cost no rage give the attacker rage, and the costs
	/// are added as negative amounts. Each result that is not a dodge takes hp, absorb, sp and rage
	/// through the clamping setters and adds its states. The target then gains defender rage if it
	/// is alive; if it is at 0 hp, the user gains killer rage for that entry.
	/// </summary>
	public static void ApplySkill(battle.SkillResult sr,bool countAttack)
	{
		GameBattler user = GameMap.Instance.FindBattler( sr.user);
		config_skill skill = DataSet.GetSkill( sr.skillId);
		
		if ( skill.costRage == 0)
		{
			user.rage += DataSet.world.battler_attacker_get_rage;
		}
	
		user.sp += skill.costSp;
		user.rage += skill.costRage;
		
		foreach( battle.Damage dmg in sr.damages)
		{
			GameBattler target = GameMap.Instance.FindBattler( dmg.target);
			if ( dmg.flag != battle.DamageType.Eva) 
			{
				target.hp -= dmg.hp;
				// Using up the absorb can bring the pool to zero and remove every absorb state.
				target.damageAbsorb -= dmg.absorb;
				target.sp -= dmg.sp;
				target.rage -= dmg.rage;
				for( int i=0; i<dmg.statePlus.Count; i++)
				{
					target.AddState( dmg.statePlus[i]);
				}
				if ( dmg.hp > 0 || dmg.absorb > 0)
				{
					target.remove_states_shock();
				}
			}
			else
			{
				target.remove_states_eva();
			}
			if ( target.hp != 0)
			{
				target.rage += DataSet.world.battler_defencer_get_rage;
			}
			else
			{
				user.rage += DataSet.world.battler_killer_get_rage;
			}
		}
		
		// Skills that end the action break the user's attack-released states; counterattacks never
		// set _actionEnd on their user.
		if ( skill.dont_end_action == 0)
		{
			user.remove_states_attack();
			if ( countAttack == false)
			{
				user._actionEnd = true;
			}
		}
		user.NotifySkillEnd();
	}
	
	/// <summary>
	/// Preloads the assets named by the skill's fx1 effect entry. Effect names get the "fx/" prefix
	/// and sound names are used as they are; invalid or unlearned skills and missing effect entries
	/// are skipped.
	/// </summary>
	private void CacheSkillResource(Skill skill)
	{
		if (skill.valid == false)
			return;
		if (skill.learn() == false)
			return;
		config_skill data = DataSet.GetSkill( skill.id());
		config_effect effect = DataSet.GetEffect(data.fx1);
		if(effect == null){
			return;
		}
		if (string.IsNullOrEmpty(effect.startSelfFx) == false)
		{
			string res1 = "fx/"+effect.startSelfFx;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		
		if (string.IsNullOrEmpty(effect.startTargetFx) == false)
		{
			string res1 = "fx/"+effect.startTargetFx;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		
		if (string.IsNullOrEmpty(effect.flyFx) == false)
		{
			string res1 = "fx/"+effect.flyFx;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		if (string.IsNullOrEmpty(effect.flyExplosionFx) == false)
		{
			string res1 = "fx/"+effect.flyExplosionFx;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		if (string.IsNullOrEmpty(effect.hitFx) == false)
		{
			string res1 = "fx/"+effect.hitFx;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		
		if (string.IsNullOrEmpty(effect.startSound) == false)
		{
			string res1 = effect.startSound;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>(res1);
		}
		
		if (string.IsNullOrEmpty(effect.hitSound) == false)
		{
			string res1 = effect.hitSound;
			battle.BattleResourceCache.LoadResource<UnityEngine.Object>( res1);
		}
	}
	
	public void CacheAllSkillResource()
	{
		CacheSkillResource( this.skill1());
		CacheSkillResource( this.skill2());
		CacheSkillResource( this.skill3());
		CacheSkillResource( this.skill4());

	}

	/// <summary>
	/// Plays the teleport effect on the battler's cell and activates the object, which also runs
	/// OnEnable and shows the action UI.
	/// </summary>
	public virtual void OnSummon()
	{
		GameMap.Instance.PlayFx("fx_teleport",x,y);
        gameObject.SetActive(true);
	}

	private List<Skill> GetSkillList()
	{
		List<Skill> skills = new List<Skill>();
		skills.Add(skill1());
		skills.Add(skill2());
		skills.Add(skill3());
		skills.Add(skill4());
		return skills;
	}

	/// <summary>
	/// Every valid, learned skill with the Auto condition is cast at the battler's own cell, so one
	/// call can fire several skills, each with its own range check.
	/// </summary>
	public void AutoUseSkill()
	{
		List<Skill> list = GetSkillList();
		foreach( Skill skill in list)
		{
			if ( (skill.valid) && (skill.learn()))
			{
				if ( skill.data.use_condition == (int)config_skill.UseCondition.Auto)
				{
					Attack( x,y,skill);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the bonus from the map object on the battler's cell, taken from turn-0 entries of
	/// the world buff table whose tablenum equals the object's type. The first entry of a requested
	/// kind returns at once. atk is a fraction of base_atk: 0.1 on 200 gives 20. The defence values
	/// are scaled by 10000 to match pdef and mdef. It also sets set_on when the battler stands on
	/// the object the buff set tracks.
	/// </summary>
	public int AddBattleMapBaseBuff(bool addAtk , bool addPdef , bool addMdef, bool addHp )
	{
        if (BattleMapBuffSet.Instance != null)
        {
            int objnum = GameMap.objlist.Count;
            for (int i = 0; i < objnum; i++)
            {
                if (x == GameMap.objlist[i].x && y == GameMap.objlist[i].y)
                {
                    if (BattleMapBuffSet.Instance.index == i)
                    {
						      BattleMapBuffSet.Instance.set_on = true;
                    }
                    int num = DataSet.world.local_battle_buff.Length;
                    for (int j = 0; j < num; j++)
                    {
                        if (GameMap.objlist[i].type == DataSet.world.local_battle_buff[j].tablenum
                            && DataSet.world.local_battle_buff[j].turn == 0)
                        {
                            if (DataSet.world.local_battle_buff[j].type == "atk")
                            {
                                if (addAtk)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(this.base_atk() * DataSet.world.local_battle_buff[j].value);
                                }
                              
                            }
                            if (DataSet.world.local_battle_buff[j].type == "def1")
                            {
                                if (addPdef)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(DataSet.world.local_battle_buff[j].value * 10000);
                                }
                                
                            }
                            if (DataSet.world.local_battle_buff[j].type == "def2")
                            {
                                if (addMdef)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(DataSet.world.local_battle_buff[j].value * 10000);
                                }
                                
                            }
                            if (DataSet.world.local_battle_buff[j].type == "hp")
                            {
                                if (addHp)
                                {
                                    return (int)(this.base_maxhp() + DataSet.world.local_battle_buff[j].value);
                                }
                            }
                        }
                    }
                }
            }
        }
		return 0;
	}
	
	/// <summary>
	/// The same scan over turn-1 entries, used by OnNewTun for hp: base_maxhp 1000 with value 0.05
	/// gives 50 hp each turn.
	/// </summary>
	public int AddBattleMapTurnBuff(bool addAtk , bool addPdef , bool addMdef, bool addHp )
	{
        if (BattleMapBuffSet.Instance != null)
        {
            int objnum = GameMap.objlist.Count;
            for (int i = 0; i < objnum; i++)
            {
                if (x == GameMap.objlist[i].x && y == GameMap.objlist[i].y)
                {
                    if (BattleMapBuffSet.Instance.index == i)
                    {
						BattleMapBuffSet.Instance.set_on = true;
                    }
                    int num = DataSet.world.local_battle_buff.Length;
                    for (int j = 0; j < num; j++)
                    {
                        if (GameMap.objlist[i].type == DataSet.world.local_battle_buff[j].tablenum
                            && DataSet.world.local_battle_buff[j].turn == 1)
                        {
                            if (DataSet.world.local_battle_buff[j].type == "atk")
                            {
                                if (addAtk)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(this.base_atk() * DataSet.world.local_battle_buff[j].value);
                                }

                            }
                            if (DataSet.world.local_battle_buff[j].type == "def1")
                            {
                                if (addPdef)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(this.base_pdef()+DataSet.world.local_battle_buff[j].value * 10000);
                                }
                               
                            }
                            if (DataSet.world.local_battle_buff[j].type == "def2")
                            {
                                if (addMdef)
                                {
                                    Debug.Log(DataSet.world.local_battle_buff[j].value);
                                    return (int)(this.base_mdef() + DataSet.world.local_battle_buff[j].value * 10000);
                                }
                               
                            }
                            if (DataSet.world.local_battle_buff[j].type == "hp")
                            {
                                if (addHp)
                                {
                                    return (int)(this.base_maxhp() * DataSet.world.local_battle_buff[j].value);
                                }
                            }
                        }
                    }
                }
            }
        }
		return 0;
	}

	/// <summary>
	/// Scratch array rebuilt on every call, recording which map objects have an actor on their
	/// cell.
	/// </summary>
	private bool[] occupied;
	/// <summary>
	/// Works on all map objects, not just this battler's cell. An occupied object in state 0 whose
	/// index equals its list position plays "open" and moves to state 1. An object with nobody on
	/// it plays "close" if it was in state 1 and is set to 0.
	/// </summary>
	public void Animation_Control()
	{
		int actnum = GameMap.Instance.aStar._actors.Count;
		int objnum = GameMap.objlist.Count;
		occupied = new bool[objnum];
		for (int j = 0; j < objnum; j++)
		{
			occupied[j] = false;
		}
		
		for (int i = 0; i < actnum; i++)
		{	
			for (int j = 0; j < objnum; j++)
			{
				if (GameMap.Instance.aStar._actors[i].x == GameMap.objlist[j].x && GameMap.Instance.aStar._actors[i].y == GameMap.objlist[j].y)
				{
					occupied[j] = true;
					if (GameMap.objlist[j].index == j &&GameMap.objlist[j].state == 0)
					{				
						GameMap.objlist[j].set_on = true;
						GameMap.objlist[j].animation_control.Play("open");
						GameMap.objlist[j].state = 1;
					}
				}
			}
		}
		for (int j = 0; j < objnum; j++)
		{
			if (occupied[j] == false)
			{	
				if (GameMap.objlist[j].state == 1)
				{
					GameMap.objlist[j].animation_control.Play("close");
				}
				GameMap.objlist[j].state = 0;
			}
		}
	}
}
