/// <summary>
/// Wraps one skill as a config row id, a level and a learned flag. Its accessors read the config
/// row through DataSet on every call and add a level-scaled bonus to the one stat named by the
/// row's upgrade type. OnSerialize saves and restores the three fields under baseId, level and
/// learn. Clone copies them into a new object made by ObjectManager.
/// </summary>
public class Skill : NetObject
{
	/// <summary>
	/// Target kinds that need no tap: the skill is fired at once. The enemy kinds lie past the
	/// table's codes 0-4 (GameBattler.GetSkillTargetBattlers).
	/// </summary>
	public static class TARGET
	{
		public const int TARGET_SELF = 2;
		public const int TARGET_ENERMY_HP_MIN = 5;
		public const int TARGET_ENERMY_RAND = 6;
	}

	private int _level;
	public  int _baseId;
	private bool _learn;

	public Skill(){}
	/// <summary>
	/// Leaves _learn false.
	/// </summary>
	public Skill(int baseId, int level)
	{
		this._level = level;
		this._baseId = baseId;
	}

	override public int GetClassType()
	{
		return ClassType.Skill;
	}

	/// <summary>
	/// Looked up on every access. It is null when the id has no config row, which valid reports,
	/// and the accessors below that read data need it to be non-null.
	/// </summary>
	public config_skill data
	{
		get
		{
			return DataSet.GetSkill(_baseId);
		}
	}

	public void	InitCreate(int baseId, int level, bool learn)
	{
		_level		= level;
		_baseId		= baseId;
		// learn is forced false when baseId is 0.
		_learn		= learn && (baseId != 0);
	}

	public bool valid
	{
		get
		{
			return DataSet.GetSkill(_baseId) != null;
		}
	}

	public int level(){return _level;}
	public int id(){return _baseId;}
	public string name(){return data.name;}
	public string description(){return data.description;}
	public int type(){return data.type;}
	public int costRage(){return data.costRage;}
	public int costSp(){return data.costSp;}
	/// <summary>
	/// Capped by the card's level, not by config data.
	/// </summary>
	public int maxLevel(GameCard card){return card.level();}
	public int costEn()	{return data.costEn;}
	public int target()	{return data.target;}
	public int distance_min()	{return data.distance_min;}
	public int distance_max()	{return data.distance_max;}
	/// <summary>
	/// Skills aimed at all enemies or the whole party reach any distance. Other skills need
	/// distance_min &lt;= distance &lt;= distance_max, so a min of 1 and a max of 3 accepts 1, 2
	/// and 3.
	/// </summary>
	public bool is_in_distance(int distance)
	{
		return 
			target() == (int)config_skill.TargetType.AllEnemy ||
			target() == (int)config_skill.TargetType.AllParty ||
			(data.distance_min <= distance 
			 && data.distance_max >= distance);
	}
	public string range()	{return data.range;}
	public int  cant_use_after_move() {return data.cant_use_after_move;}
	public int	cant_counterattack()	{return data.cant_counterattack;}

	/// <summary>
	/// Adds upgradeArg once per level above 1, and only to the stat named by upgradeType. An
	/// upgradeArg of 0.1 at level 3 adds 0.2, while level 1 adds nothing. The int stats below
	/// truncate the bonus, so 2.5 adds 2.
	/// </summary>
	float utValue(config_skill.UpType ut)
	{
		if(data.upgradeType == (int)ut)
		{
			return data.upgradeArg * (_level - 1);
		}
		else
		{
			return 0;
		}
	}

	public int en_damage() {return data.en_damage;}
	public int	rage_damage(){return data.rage_damage;}
	public int	sp_damage()	{return data.sp_damage;}
	public float maxhpFactor()	{return data.maxhpFactor;}
	public float atkFactor()	{return data.atkFactor + utValue(config_skill.UpType.atkFactor);}
	public int	atkPlus()		{return data.atkPlus + (int)utValue(config_skill.UpType.atkPlus);}
	public int	hitCorrect()	{return data.hitCorrect;}
	public float maxhpF()	{return data.maxhpF + utValue(config_skill.UpType.maxhpF);}
	public float atkF()		{return data.atkF + utValue(config_skill.UpType.atkF);}
	public int	hitPlus()	{return data.hitPlus + (int)utValue(config_skill.UpType.hitPlus);}					
	public int	evaPlus()	{return data.evaPlus + (int)utValue(config_skill.UpType.evaPlus);}					
	public int	criticalPlus(){return data.criticalPlus + (int)utValue(config_skill.UpType.criticalPlus);}		
	public int	mdefPlus()	{return data.mdefPlus + (int)utValue(config_skill.UpType.mdefPlus);}				
	public int	pdefPlus()	{return data.pdefPlus + (int)utValue(config_skill.UpType.pdefPlus);}
	public float spread()	{return data.spread;}
	public int statePlus1()	{return data.statePlus1;}
	public float prob1()	{return data.prob1;}
	public int statePlus2()	{return data.statePlus2;}
	public float prob2()	{return data.prob2;}
	/// <summary>
	/// gold1 at level 1, plus gold2 for each later level: gold1 100 and gold2 50 at level 3 give
	/// 200.
	/// </summary>
	public int	gold(){return data.gold1 + (_level-1) * data.gold2;}

	public string icon(){return data.icon;}

	public bool learn(){return _learn;}

	public bool aoe(){return data.aoe != 0;}

	/// <summary>
	/// The current fields act as defaults, so keys missing on load leave them unchanged.
	/// </summary>
	public override void OnSerialize(bool load, Serialize s, Document.SNode node)
	{
		if(load)
		{
			_baseId = node.get("baseId", this._baseId);
			_level = node.get("level", this._level);
			_learn = node.get("learn", this._learn);
		}
		else
		{
			node.put("baseId", this._baseId);
			node.put("level", this._level);
			node.put("learn", this._learn);
		}
	}

	/// <summary>
	/// Only the three fields are copied onto an object made by ObjectManager.CreateGameObject.
	/// </summary>
	public Skill Clone()
	{
		Skill skill = (Skill)ObjectManager.CreateGameObject(ClassType.Skill);
		skill._baseId = this._baseId;
		skill._learn = this._learn;
		skill._level = this._level;
		return skill;
	}
}
