/// <summary>
/// Plain data for one skill: text, icon and sound strings, and int fields for targeting, range,
/// costs, damage and bonuses. It also holds float factors, two state and probability pairs, upgrade
/// fields and gold amounts. use_condition, target and upgradeType are declared as ints, not as the
/// nested enums.
/// </summary>
public class config_skill
{
    /// <summary>
    /// By declaration order Enemy is 0 and AllEnemy is 4.
    /// </summary>
    public enum TargetType
    {
        Enemy,
        Party,
        Self,
        AllParty,
        AllEnemy,
    }

    /// <summary>
    /// Active is 0, Passive 1 and Auto 2, by declaration order.
    /// </summary>
    public enum UseCondition
    {
        Active,
        Passive,
        Auto,
    }

    /// <summary>
    /// The member names repeat field names of this class; their values run from 0 for atkFactor to
    /// 8 for pdefPlus.
    /// </summary>
    public enum UpType
    {
        atkFactor,
        atkPlus,
        maxhpF,
        atkF,
        hitPlus,
        evaPlus,
        criticalPlus,
        mdefPlus,
        pdefPlus,
    }

    public string name;
    public string description;
    public string icon;
    public string text;
    public string sound;
    public int type;
    public int use_condition;
    public int target;
    public int distance_min;
    public int distance_max;
    public string range;
    public int aoe;
    public int fx1;
    public int fx1_dist;
    public int fx2;
    public int costEn;
    public int costSp;
    public int costRage;
    public int cant_use_after_move;
    public int cant_counterattack;
    public int dont_end_action;
    public int kills;
    public int en_damage;
    public int rage_damage;
    public int sp_damage;
    public float maxhpFactor;
    public float atkFactor;
    public int atkPlus;
    public int hitCorrect;
    public float atkF;
    public float maxhpF;
    public int pdefPlus;
    public int mdefPlus;
    public int evaPlus;
    public int hitPlus;
    public int criticalPlus;
    public float spread;
    public int statePlus1;
    public float prob1;
    public int statePlus2;
    public float prob2;
    public int upgradeType;
    public float upgradeArg;
    public int gold1;
    public int gold2;
    public int to;
}
