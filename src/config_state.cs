/*
 * Holds one state's settings: stat bonuses, duration, release condition, auto-skill and display
 * data. The restriction string is packed into the res bitmask by update_res, and
 * ContainRestriction tests a single eRestriction bit in it. name and description look up text
 * through DataSet.text each time they are read.
 */
using System;
using battle;


public class config_state
{
    public enum eRestriction
    {
        None,
        NoMove,//无法移动  
        AttackParter,//结契方必须攻击 
        MustHit,//必定命中 
        MustEvaAttack,//先攻必闪  
        MustEvaSkill,//技能必闪  
        DoubleHit,//出手必定两次 
        Unyielding,//保持1滴血 
        NoDie,//降到0后解除状态
        HelpAttack, //援护攻击
        HelpDef,//援护防守
        NoSkill,//无法使用技能
        NoAttack,//无法使用物攻
        NoEvade,//无法闪避
        NoDebuff,//无负面状态
        Miss,
        MissMagic,
    };

    public int id;
    public string _name;
    public string _description;

    //类型。
    public int type;


    public float maxhpF;//生命上限%
				        //+生命上限
    public int maxhpPlus;




    public float atkF;//物攻%
				      //+物攻
    public int atkPlus;



    //命中率等级
    public int hitPlus;
    //回避率等级
    public int evaPlus;

    //持续轮数,0为永久
    public int holdTuns;

    //暴击
    public int criticalPlus;

    //物理防御
    public int pdefPlus;

    //魔法防御
    public int mdefPlus;

    //速度
    public int movePlus;

    //伤害吸收
    public int damageAbsorb;



    //伤害增加比
    public float damageF;

    //禁制

    public string restriction;
    /// <summary>
    /// Filled by update_res; ContainRestriction sees only bits set there.
    /// </summary>
    public int res;

    //解除条件
    public int releaseCondition;

    public enum ReleaseCondition
    {
        None,
        Shock,//自己受到伤害后
        Attack,//自己被攻击后
        Eva,//目标被闪避后
    }


    //自动技能
    public enum AutoSkillType
    {
        None,
        HP,
        EN,
        HP_PERCENT,
        EN_PERCENT,
        SP
    }
    public AutoSkillType autoSkill;
    public int args;
    //地图特效
    public string fx;
    //图标
    public string icon;


    public config_state()
    {
    }
    /// <summary>
    /// ORs in without clearing res, so a second call adds to it. Each number is masked with 31,
    /// e.g. "1|6" sets bits 1 and 6, res 66, meaning NoMove and DoubleHit, and 33 sets bit 1. A
    /// piece that is not a number makes int.Parse throw.
    /// </summary>
    public void update_res()
    {
        var ss = restriction.Split('|');
        for(int i= 0;i<ss.Length;i++)
        {
            res |= (1 << (int.Parse(ss[i]) & 31));
        }
    }
    /// <summary>
    /// Bit n matches the enum value n, from None at 0 to MissMagic at 16.
    /// </summary>
    public bool ContainRestriction(eRestriction e)
    {
        if ((res & (1 << (int)e)) != 0)
            return true;
        return false;
    }

    public string name
    {
        get
        {
            return DataSet.text(_name);
        }
    }
    public string description
    {
        get
        {
            return DataSet.text(_description);
        }
    }
}
