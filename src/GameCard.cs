/*
 * Models one player-owned card whose combat stats are computed on demand rather than stored. Each
 * stat starts from the card's config row, scaled by level and star where the formula says so, then
 * adds equipment, the gems socketed in each equipped slot and at most one full-suit bonus. Learned
 * skills then add either a percentage of that sum or a flat amount. Level and exp move through a
 * per-level exp table in AddExp and LoseExp, which fire onLevelUp on each level gained.
 * OnSerialize stores linked objects as link ids, and GetSkillDetallInfo builds the text for a
 * skill.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCard : NetObject,IBattler
{
	// max equip number
	public static int MAX_EQUIP = 4;
	/// <summary>
	/// MAX_EQUIP sizes equips_ and bounds every stat loop. MAX_EQUIP_SLOT sizes both the slots
	/// array and each slot's diamonds array, so the stat sums read only the first MAX_EQUIP entries
	/// of slots.
	/// </summary>
	public static int MAX_EQUIP_SLOT = 5;
    // base id
    public int baseId;
    // level
    public int _level;
    // experience
    public int exp;
    /// <summary>
    /// Stars start at 1, and the star multipliers use (_star - 1), so a one-star card gets no star
    /// bonus. GetAddStarItemCount indexes its tables with _star - 1.
    /// </summary>
    public int _star=1;
	// owner
	public GamePlayer Owner;
	// equipped item ids, one per equip slot
	int[] equips_ = new int[MAX_EQUIP];
	//装备插槽宝石数据
	public EquipSlot[] slots = new EquipSlot[MAX_EQUIP_SLOT];
	/// <summary>
	/// Holds the gem item ids socketed into one equipment slot. slots[i] pairs with equips_[i], and
	/// an id of 0 marks an empty socket.
	/// </summary>
	public class EquipSlot
	{
		public int[] diamonds;
		public EquipSlot(){
			// A new slot holds MAX_EQUIP_SLOT zeros, meaning no gems.
			diamonds = new int[MAX_EQUIP_SLOT];
		}
	}
    // skill
    Skill _skill1;
    /// <summary>
    /// The card's own two skills are linked objects that are resolved on load and destroyed with
    /// the card. skill3 and skill4 come from the driver instead.
    /// </summary>
    Skill _skill2;
    // card's driver module
    public GameDriver driver;
    /// <summary>
    /// A single snapshot for SaveState and PopState, so a second SaveState overwrites the first.
    /// </summary>
    int last_level;
    int last_exp;
	// level up event
	public  delegate void EventLevelUp (GameCard card);

	/// <summary>
	/// AddExp raises this once for each level gained, after _level has already been incremented.
	/// </summary>
	public EventLevelUp onLevelUp;

    public GameCard()
    {
		// Fills every slot so the stat loops can read diamonds without null checks. A load later
		// replaces the entries it has data for.
		for(int i=0;i<slots.Length;i++)
		{
			slots[i] = new EquipSlot();
		}
    }

    /// <summary>
    /// Only level and exp are snapshotted. PopState restores just these two fields and leaves star,
    /// equipment and gems as they are.
    /// </summary>
    public void SaveState()
    {
        last_level = _level;
        last_exp = exp;
    }

    public void PopState()
    {
        _level = last_level;
        exp = last_exp;
    }

	/// <summary>
	/// Calls fc(), which evaluates every stat, so the driver and both own skills must already be
	/// set.
	/// </summary>
	public CardInfo GetInfo()
	{
		CardInfo ci = new CardInfo();
		ci.id = GetID();
		ci.baseId = baseId;
		ci.level = _level;
        ci.star = _star;
		ci.fc = fc();
		return ci;
	}

	public static Color GetQualityColor(int quality)
	{
		return Util.quality_color(quality);
	}
    /// <summary>
    /// Star 1 reads index 0. Any star past the table's end uses the last entry: with a 5-entry
    /// table, star 3 reads index 2 and star 9 reads index 4.
    /// </summary>
    public int add_star_gold
    {
        get
        {
            int gold;
            if (star() > DataSet.world.card_add_star_gold.Length)
            {
                gold = DataSet.world.card_add_star_gold[DataSet.world.card_add_star_gold.Length - 1];
            }
            else
            {
                gold = DataSet.world.card_add_star_gold[star() - 1];
            }

            return gold;
        }
    }
    /// <summary>
    /// Indexes the same gold table by quality directly, with no minus one, and clamps to the last
    /// entry once quality reaches the table length. With 5 entries, quality 2 reads index 2 and
    /// quality 6 reads index 4.
    /// </summary>
    public int advance_gold
    {
        get
        {
            int gold;
            if (quality() >= DataSet.world.card_add_star_gold.Length)
            {
                gold = DataSet.world.card_add_star_gold[DataSet.world.card_add_star_gold.Length - 1];
            }
            else
            {
                gold = DataSet.world.card_add_star_gold[quality()];
            }

            return gold;
        }
    }

    override public int GetClassType()
    {
        return (int)NetClassType.eClass_Card;
    }

    /// <summary>
    /// Load and save use the same keys. Object references are written as link ids with SaveLinkID
    /// and read back with ResolveLinkID, where 0 is the default when a key is absent.
    /// </summary>
    override public void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        base.OnSerialize(load, owner, node);

        if (load)
        {
            Owner = (GamePlayer)owner.ResolveLinkID(node.get("owner", (long)0));
            baseId = node.get("baseId", baseId);
            _level = node.get("level", _level);
            exp = node.get("exp", exp);
            _star = node.get("star", _star);
            _skill1 = (Skill)owner.ResolveLinkID(node.get("skill1", (long)0));
            _skill2 = (Skill)owner.ResolveLinkID(node.get("skill2", (long)0));
            driver = (GameDriver)owner.ResolveLinkID(node.get("driver", (long)0));
            // The loaded array replaces equips_ outright, so its length follows the stored data.
            equips_ = node.get("equips", equips_);
            // Each stored child rebuilds the slot at the same index. A fresh EquipSlot supplies
            // the default empty diamonds when the key is missing, and slots past the stored count
            // keep the constructor's empty ones.
            Document.SNode[] slotNodes = node.getChildren("slots");
            for (int i = 0; i < slotNodes.Length; i++)
            {
                slots[i] = new EquipSlot();
                slots[i].diamonds = slotNodes[i].get("diamonds",slots[i].diamonds);
            }
        }
        else
        {
            node.put("owner", owner.SaveLinkID(Owner));
            node.put("baseId", baseId);
            node.put("level", _level);
            node.put("exp", exp);
            node.put("star", _star);
            node.put("skill1", owner.SaveLinkID(_skill1));
            node.put("skill2", owner.SaveLinkID(_skill2));
            node.put("driver", owner.SaveLinkID(driver));
            node.put("equips", equips_);
            // Writes one child per entry of slots, so all MAX_EQUIP_SLOT slots are saved,
            // including empty ones.
            Document.SNode[] slotNodes = node.putChildren("slots",slots.Length);
            for (int i = 0; i < slotNodes.Length; i++)
            {
                slotNodes[i].put("diamonds", slots[i].diamonds);
            }
        }
    }

    /// <summary>
    /// Destroys the objects this card owns: both own skills and the driver. Owner is only
    /// referenced and is left alone.
    /// </summary>
    override public void OnDestroy()
    {
        ObjectManager.DestroyGameObject(_skill1);
        ObjectManager.DestroyGameObject(_skill2);
        ObjectManager.DestroyGameObject(driver);
    }

    /// <summary>
    /// Looks the config row up again on every call; nothing is cached, so every stat getter repeats
    /// the lookup.
    /// </summary>
    public config_card BaseData()
    {
        return DataSet.GetCard(baseId);
    }
    public string GetName()
    {
        return BaseData().name;
    }
    public int type()
    {
        return BaseData().type;
    }
    // 获得描述
    public string GetDescription()
    {
        return BaseData().description;
    }

    // get equip
    public config_equip GetEquip(int slot)
    {
        // equips_ holds item ids, and the item's arg1 is the equipment config id. 0 means the slot
        // is empty and yields null. A slot outside 0..MAX_EQUIP-1 throws.
        if (equips_[slot] != 0)
        {
            return DataSet.GetEquip(DataSet.GetItem(equips_[slot]).arg1);
        }
        return null;
    }

    public int GetEquipID(int slot)
    {
        return equips_[slot];
    }

    /// <summary>
    /// Returns true when every item in the suit is equipped. It also returns true when the suit
    /// entry is null or its item list is empty.
    /// </summary>
    public bool FullSuit(int suitId)
    {
        equip_suit s = DataSet.equip_suits[suitId];
        if (s != null)
        {
            for (int i = 0; i < s.items.Count; i++)
            {
                if (!HasEquiped(s.items[i]))
                {
                    return false;
                }
            }
        }
        return true;
    }
    // 获得当前装备的套装
    private config_equip GetEquipSuit()
    {
        // Scans the slots in order and returns at the first equipped piece whose suit is complete.
        // That piece's suit_id is then used as an equipment config id to fetch the bonus, so only
        // one suit bonus is ever applied.
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null && equip.suit_id != 0 && FullSuit(equip.suit_id))
            {
                // 存在装备套
                return DataSet.GetEquip(equip.suit_id);
            }
        }
        return null;
    }

    public bool HasEquiped(int equip_item_id)
    {
        // 0 is the empty-slot marker, so it must not match the empty entries of equips_.
        if (equip_item_id == 0)
        {
            return false;
        }
        for (int i = 0; i < equips_.Length; i++)
        {
            if (equips_[i] == equip_item_id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The order is the card's own skills, then the driver's two. The stat methods call learn() on
    /// every entry without a null check.
    /// </summary>
    List<Skill> GetSkillList()
    {
        List<Skill> list = new List<Skill>();
        list.Add(skill1());
        list.Add(skill2());
        list.Add(skill3());
        list.Add(skill4());
        return list;
    }
    //base_maxhp:1级静态生命值
    public int base_maxhp()
    {
        // Example: maxHp1 = 100, maxHp2 = 10 and level 5 give 140. At 3 stars with a star rate of
        // 0.1 this becomes 140 * 1.2 = 168, truncated to int.
        config_card card = BaseData();
        int maxhp = card.maxHp1 + (_level - 1) * card.maxHp2;

        maxhp = (int)(maxhp * (1 + (_star-1)*DataSet.world.card_star_hp_rate));

        return maxhp;
    }
    //maxhp:n级含加成生命值
    public int maxhp()
    {
        // First builds the additive sum r from base, equipment, gems and suit. Each learned
        // skill's maxhpF is then a fraction of r, not compounded. With r = 1000 and learned skills
        // of 0.1 and 0.05, the result is 1000 + 100 + 50 = 1150.
        int r = base_maxhp();

        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.maxhpPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        // A gem id is an item id whose arg1 points at a config_equip, so gems use
                        // the same bonus fields as equipment.
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.maxhpPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.maxhpPlus;
        }
        int total = r;
        // 计算技能加成
        List<Skill> skillList = GetSkillList();
        for (int j=0;j<skillList.Count;j++)
        {
            if (skillList[j].learn())
            {
                total += (int)(r * skillList[j].maxhpF());
            }
        }
        return total;
    }

    //base_maxen:静态能量值
    public int base_maxen()
    {
        // Energy has no level or star scaling, only the config's en1.
        config_card card = BaseData();
        int maxen = card.en1;

        return maxen;
    }

	//maxen:含加成能量值
    public int maxen()
    {
        // Same equipment, gem and suit sum as maxhp, but no skill bonus is applied.
        int r = base_maxen();

        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.enPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.enPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.enPlus;
        }
        return r;
    }
    //base_maxsp:静态SP值
    public int base_maxsp()
    {
        config_card card = BaseData();
        int maxsp = card.sp;

        return maxsp;
    }
    //maxsp:SP值
    public int maxsp()
    {
        // SP has no bonuses at all; it is just the config value.
        return base_maxsp();
    }
    //base_movement
    public int base_movement()
    {
        config_card card = BaseData();
        return card.movement;
    }
    //movement
    public int movement()
    {
        // Movement sums equipment, gems and suit, with no skill bonus.
        int r = base_movement();

        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.movement;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.movement;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.movement;
        }
        return r;
    }
    // base attack
    public int base_atk()
    {
        config_card card = BaseData();
        // Same level and star formula as base_maxhp, using atk1, atk2 and the star attack rate.
        int atk = card.atk1 + (_level - 1) * card.atk2;

        atk = (int)(atk * (1 + (_star - 1) * DataSet.world.card_star_atk_rate));

        return atk;
    }

    // 计算攻击力
    public int atk()
    {
        // Skill atkF values are fractions of the equipment-inclusive sum r, added separately just
        // as in maxhp.
        int r = base_atk();

        // 装备增加
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.atkPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.atkPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.atkPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += (int)(r * skillList[i].atkF());
            }
        }

        return total;
    }
    // base pdef
    public int base_pdef()
    {
        // Includes the driver's value, so this throws when driver is null.
        return driver.pdef() + BaseData().pdef;
    }
    // 计算物防
    public int pdef()
    {
        // Unlike atk and maxhp, learned skills here add a flat pdefPlus rather than a percentage.
        int r = base_pdef();

        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.pdefPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.pdefPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.pdefPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += skillList[i].pdefPlus();
            }
        }

        return total;
    }


    // base mdef
    public int base_mdef()
    {
        return driver.mdef() + BaseData().mdef;
    }
    // 计算魔防
    public int mdef()
    {
        // Same shape as pdef: learned skills add a flat mdefPlus.
        int r = base_mdef();
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.mdefPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.mdefPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.mdefPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += skillList[i].mdefPlus();
            }
        }

        return total;
    }

    // base hit
    public int base_hit()
    {
        config_card card = BaseData();
        // Hit, critical and eva all fold the driver's value into the base, then add equipment,
        // gems, suit and flat skill bonuses.
        int baseHit = card.hit + driver.hit();

        return baseHit;
    }
    // 计算命中
    public int hit()
    {
        int r = base_hit();
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.hitPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.hitPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.hitPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += skillList[i].hitPlus();
            }
        }

        return total;
    }

    // base _critical
    public int base_critical()
    {
        config_card card = BaseData();
        int base_critical = card.critical + driver.critical();

        return base_critical;
    }
    // 计算暴击
    public int critical()
    {
        int r = base_critical();
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.criticalPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.criticalPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.criticalPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += skillList[i].criticalPlus();
            }
        }

        return total;
    }

    // base_eva
    public int base_eva()
    {
        config_card card = BaseData();
        int base_eva = card.eva + driver.eva();

        return base_eva;
    }
    // 计算闪避
    public int eva()
    {
        int r = base_eva();
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.evaPlus;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.evaPlus;
                    }
                }
            }
        }
        config_equip suit = GetEquipSuit();
        if (suit != null)
        {
            r += suit.evaPlus;
        }
        int total = r;
        // 计算技能加成 
        List<Skill> skillList = GetSkillList();
        for (int i = 0; i < skillList.Count; i++)
        {
            if (skillList[i].learn())
            {
                total += skillList[i].evaPlus();
            }
        }
        return total;
    }


    // 获取HP回复量
    public int hp_recover()
    {
        // Recovery comes only from equipped items and their gems: no base value, suit or skill
        // bonus, so it starts at 0.
        int r = 0;
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.hp_recover;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.hp_recover;
                    }
                }
            }
        }
        return r;
    }
    // 获取En回复量
    public int en_recover()
    {
        int r = 0;
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.en_recover;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.en_recover;
                    }
                }
            }
        }
        return r;
    }
    // 获取rage回复量
    public int rage_recover()
    {
        int r = 0;
        for (int i = 0; i < equips_.Length; i++)
        {
            config_equip equip = GetEquip(i);
            if (equip != null)
            {
                r += equip.rage_recover;
                for (int j = 0; j < slots[i].diamonds.Length; j++)
                {
                    if (slots[i].diamonds[j] != 0)
                    {
                        config_equip gem = DataSet.GetEquip(DataSet.GetItem(slots[i].diamonds[j]).arg1);
                        r += gem.rage_recover;
                    }
                }
            }
        }
        return r;
    }

    public int level()
    {
        return _level;
    }

    public int maxLevel()
    {
        // The level cap comes from the commander row for the owner's level (row Owner.level - 1),
        // so Owner must be set.
        return DataSet.commander[Owner.level - 1].maxCard;
    }
    public int star()
    {
        return _star;
    }
    // 稀有度
    public int quality()
    {
        return BaseData().quality;
    }
    //物理攻击修正
    public int patkCorrect()
    {
        return BaseData().patkCorrect;
    }
    //魔法攻击修正
    public int matkCorrect()
    {
        return BaseData().matkCorrect;
    }
    //暴击修正
    public int catkCorrect()
    {
        return BaseData().catkCorrect;
    }

    // 普通伤害
    public int pdmgCorrect()
    {
        return BaseData().pdmgCorrect;
    }
    // 法术伤害
    public int mdmgCorrect()
    {
        return BaseData().mdmgCorrect;
    }
    // 暴击伤害
    public int cdmgCorrect()
    {
        return BaseData().cdmgCorrect;
    }
    public int criticalDmgCorrect()
    {
        return BaseData().criticalDmgCorrect;
    }

    //获得技能
    public Skill skill1()
    {
        return _skill1;
    }
    public Skill skill2()
    {
        return _skill2;
    }
    public Skill skill3()
    {
        return driver.skill1();
    }
    public Skill skill4()
    {
        return driver.skill2();
    }


    public string resource()
    {
        config_card card = BaseData();
        return (card.resource);
    }
    public string icon1()
    {
        return BaseData().icon1;
    }
    public int mirrorlevelid()
    {
        return BaseData().mirror_level_id;
    }
    public string icon2()
    {
        return driver.icon();
    }

    public string AI()
    {
        config_card card = BaseData();
        return (card.AI);
    }
    public int mc()
    {
        // Uses integer division: eva 250 gives 250 / 100 + 90 = 92.
        return this.eva() / 100 + 90;
    }

    // 战斗力计算公式
    public int fc()
    {
        // A weighted sum truncated once at the end. Example: maxhp 1000 gives 170, atk 200, eva +
        // hit of 300 gives 45, critical 100 gives 3, pdef + mdef of 200 gives 30, sp 2 gives 20
        // and skill2 at level 3 gives 75, for 543 in all. skill2 must not be null.
        return (int)(maxhp() * 0.17f + atk() * 1 +(eva() + hit())*0.15f + critical() * 0.03f +
            (pdef() + mdef()) * 0.15f  + maxsp() * 10 + skill2().level() *25);
    }
    public int GetLevelUpExp()
    {
        // Row _level - 1 of the exp table; its type1 is the exp needed to leave the current level.
        return DataSet.cardexp[_level-1].type1;
    }
    public  bool NeedAdvance()
    {
        // True whenever the card's suitId resolves to a suit config.
        config_suit suit = DataSet.GetSuit(BaseData().suitId);
        if(suit ==null)
        {
            return false;
        }
        return true;
    }
    public bool CanAdvance()
    {
        // Only suit type 0 can succeed. Each nonzero part needs at least one copy in the owner's
        // package, and any other type returns false.
        config_suit suit = DataSet.GetSuit(BaseData().suitId);
        if (suit == null)
        {
            return false;
        }
        if(suit.type == 0)
        {
            if(suit.part1 != 0 && Owner.Package.ItemNumber(suit.part1) ==0)
            {
                return false;
            }

            if (suit.part2 != 0 && Owner.Package.ItemNumber(suit.part2) == 0)
            {
                return false;
            }


            if (suit.part3 != 0 && Owner.Package.ItemNumber(suit.part3) == 0)
            {
                return false;
            }

            if (suit.part4 != 0 && Owner.Package.ItemNumber(suit.part4) == 0)
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }
    public bool CanGetExp()
    {
        // Returns false only when exp has reached the current threshold and the level is already
        // at the cap.
        if(exp >= DataSet.cardexp[_level-1].type1)
        {
            if(_level >= maxLevel())
            {
                return false;
            }
        }
        return true;
    }
    public int GetCardSS()
    {
        return BaseData().ssId;
    }
    public int GetCardMaxStar()
    {
        // Picks the star cap by card type 0 to 3; any other type returns 0.
        if(DataSet.GetCard(baseId).type==0)
        {
            return DataSet.world.Normal_card_max_star;
        }else
        if (DataSet.GetCard(baseId).type == 1)
        {
            return DataSet.world.Super_card_max_star;
        }else
        if(DataSet.GetCard(baseId).type ==2)
        {
            return DataSet.world.Juexing_card_max_star;
        }
        else
        if (DataSet.GetCard(baseId).type == 3)
        {
            Debug.Log(DataSet.world.Shen_card_max_star+"   机甲的最大星数");
            return DataSet.world.Shen_card_max_star;
        }
        return 0;
    }
    public int GetAddStarItemCount()
    {
        // Uses the per-type table indexed by _star - 1, so a one-star card reads index 0. Unknown
        // types return 0.
        if (DataSet.GetCard(baseId).type == 0)
        {
            return DataSet.world.Normal_card_add_star_count[_star-1];
        }
        else
        if (DataSet.GetCard(baseId).type == 1)
        {
            return DataSet.world.Super_card_add_star_count[_star-1];
        }
        else
        if (DataSet.GetCard(baseId).type == 2)
        {
            return DataSet.world.Juexing_card_add_star_count[_star-1];
        }
        else
        if (DataSet.GetCard(baseId).type == 3)
        {
            return DataSet.world.Shen_card_add_star_count[_star-1];
        }
        return 0;
    }
	// check equip
	public bool CanEquip(int itemId, int slot)
	{
		// The item must be equipment, its config slot must match the requested slot, its level
		// must not exceed the card's level, and the item's quality must not exceed the card's
		// quality. This does not check whether the slot is already occupied.
		config_item item = DataSet.GetItem(itemId);
		if (item.type == (int)ItemType.eIT_Equip)
		{
			config_equip equip = DataSet.GetEquip(item.arg1);
			if (equip.slot == slot)
			{
				if (equip.level <= level()
				&&  item.quality <= quality()) 
				{
					return true;
				}
			}
		}
		return false;
	}
    // 扣除经验
    public void LoseExp(int exp)
    {
        // Borrows from lower levels. Example: level 3, exp 20, losing 50 leaves -30; the card
        // drops to level 2 and gains row 1's threshold, say 100, ending at 70. Any deficit left at
        // level 1 is cleared to level 1 with exp 0, and onLevelUp is not raised.
        this.exp -= exp;
        while (this.exp < 0 && _level > 1)
        {
            _level--;
            this.exp += DataSet.cardexp[_level - 1].type1;
        }
        // 避免出现负数
        if (_level < 1 || this.exp < 0)
        {
            _level = 1;
            this.exp = 0;
        }
    }

    // 增加经验
    public void AddExp(int exp)
    {
        // Carries the surplus across levels. With thresholds of 100 at level 1 and 150 at level 2,
        // adding 180 exp at level 1 with 0 exp moves to level 2 with 80, and the loop then stops
        // because 80 < 150. The loop also stops at maxLevel().
        this.exp += exp;
        while (this.exp >= DataSet.cardexp[_level - 1].type1 && _level < maxLevel())
        {
            this.exp -= DataSet.cardexp[_level - 1].type1;
            _level++;
            // event
            if (onLevelUp != null)
            {
                onLevelUp(this);
            }
        }
        // At the cap, exp is clamped to the current threshold so it never exceeds it. CanGetExp
        // then reports false.
        if (this.exp >= DataSet.cardexp[_level - 1].type1)
        {
            this.exp = DataSet.cardexp[_level - 1].type1;
        }
    }
	override public void ProcessNetMessage(Msg msg)
	{
		base.ProcessNetMessage (msg);
		// After the base class has handled the message, only the lock-gem acknowledgement is
		// forwarded, under the name OnLockDiamondAck.
		switch ((MsgType)msg.Type) {
		case MsgType.eMT_s2c_LockDiamondAck:
		{
			SendMessage("OnLockDiamondAck",msg);
			break;
		}
		}
	}
	/// <summary>
	/// Request payload: the gem item id, the equipment slot index and the socket index inside that
	/// slot. The ack carries an error string.
	/// </summary>
	public class Msg_c2s_LockDiamond
	{
		public int diamond_id;
		public int equip_slot;
		public int diamond_slot;
	}
	public class Msg_s2c_LockDiamondAck
	{
		public string error;
	}
	/// <summary>
	/// This nested enum is what ProcessNetMessage casts msg.Type to: the request is 0 and the ack
	/// is 1.
	/// </summary>
	public enum MsgType{
			eMT_c2s_LockDiamond,
			eMT_s2c_LockDiamondAck
		}

    // 获取技能详细信息
    public static string GetSkillDetallInfo(Skill _skill,int atk)
    {
        // Static and independent of any card instance. The atk argument is the caller-supplied
        // attack used for the damage figure, and lines are appended in a fixed order: name, use
        // condition, damage, lock notice, description, costs, target, range, flags, resource
        // effects, buffs and states.
        string info = _skill.name() + "\n";

        // 条件
        switch ((config_skill.UseCondition)_skill.data.use_condition)
        {
            case config_skill.UseCondition.Active:
                info += DataSet.text("client_gamecard_skill_0") + "\n";
                break;
            case config_skill.UseCondition.Auto:
                info += DataSet.text("client_gamecard_skill_1") + "\n";
                break;
            case config_skill.UseCondition.Passive:
                info += DataSet.text("client_gamecard_skill_2") + "\n";
                break;
        }
        // The shown value is |atkFactor * atk + atkPlus|, truncated, and the sign of atkFactor
        // picks the text key. Example: factor 1.5, atk 200 and atkPlus 30 give 330; factor -0.5
        // with atk 200 gives 100.
        if (_skill.atkFactor() != 0)
        {
            // 固定伤害
            info += _skill.atkFactor() > 0
                ? DataSet.text("client_gamecard_skill_3") : DataSet.text("client_gamecard_skill_4");
            info += (int)Mathf.Abs(_skill.atkFactor() * atk + _skill.atkPlus());
            // maxhpFactor is shown as a percentage: 0.1 shows as 10.
            info += _skill.maxhpFactor() == 0 ? "\n" : "附加" + (int)(_skill.maxhpFactor() * 100) + "%目标最大生命值\n";
        }

        //解锁条件
        if (!_skill.learn())
        {
            info += DataSet.text("client_gamecard_skill_5") + "\n";
        }
        info += "\n[00ff00]" + _skill.description() + "\n\n";

        // EN
        if (_skill.costEn() > 0)
        {
            // For each cost, the sign selects the text key and the magnitude is printed. A cost of
            // zero prints nothing.
            info += DataSet.text("client_gamecard_skill_6") + Mathf.Abs(_skill.costEn()) + "\n";
        }
        else if (_skill.costEn() < 0)
        {
            info += DataSet.text("client_gamecard_skill_7") + Mathf.Abs(_skill.costEn()) + "\n";
        }

        // SP
        if (_skill.costSp() > 0)
        {
            info += DataSet.text("client_gamecard_skill_8") + Mathf.Abs(_skill.costSp()) + "\n";
        }
        else if (_skill.costSp() < 0)
        {
            info += DataSet.text("client_gamecard_skill_9") + Mathf.Abs(_skill.costSp()) + "\n";
        }
        // 怒气
        if (_skill.costRage() > 0)
        {
            info += DataSet.text("client_gamecard_skill_10") + Mathf.Abs(_skill.costRage()) + "\n";
        }
        else if (_skill.costRage() < 0)
        {
            info += DataSet.text("client_gamecard_skill_11") + Mathf.Abs(_skill.costRage()) + "\n";
        }

        // 描述
        switch ((config_skill.TargetType)_skill.target())
        {
            case config_skill.TargetType.AllEnemy:
                info += DataSet.text("client_gamecard_skill_12") + "\n";
                break;
            case config_skill.TargetType.AllParty:
                info += DataSet.text("client_gamecard_skill_13") + "\n";
                break;
            case config_skill.TargetType.Enemy:
                info += DataSet.text("client_gamecard_skill_14") + "\n";
                break;
            case config_skill.TargetType.Party:
                info += DataSet.text("client_gamecard_skill_15") + "\n";
                break;
            case config_skill.TargetType.Self:
                info += DataSet.text("client_gamecard_skill_16") + "\n";
                break;
        }
        // The range comes from the skill's config row looked up by id, printed as min-max.
        info += DataSet.text("client_gamecard_skill_17") + DataSet.GetSkill(_skill.id()).distance_min + "-"
            + DataSet.GetSkill(_skill.id()).distance_max + "\n";
        if (_skill.cant_use_after_move() > 0)
        {
            info += DataSet.text("client_gamecard_skill_18") + "\n";
        }
        if (_skill.cant_counterattack()> 0)
        {
            info += DataSet.text("client_gamecard_skill_19") + "\n";
        }

        //影响EN
        if (_skill.en_damage() != 0)
        {
            if (_skill.en_damage() > 0)
            {
                info += DataSet.text("client_gamecard_skill_20") + Mathf.Abs(_skill.en_damage()) + "\n";
            }
            else
            {
                info += DataSet.text("client_gamecard_skill_21") + Mathf.Abs(_skill.en_damage()) + "\n";
            }
        }
        //影响怒气
        if (_skill.rage_damage() != 0)
        {
            if (_skill.rage_damage() > 0)
            {
                info += DataSet.text("client_gamecard_skill_22") + Mathf.Abs(_skill.rage_damage()) + "\n";
            }
            else
            {
                info += DataSet.text("client_gamecard_skill_23") + Mathf.Abs(_skill.rage_damage()) + "\n";
            }
        }
        //影响sp
        if (_skill.sp_damage() != 0)
        {
            if (_skill.sp_damage() > 0)
            {
                info += DataSet.text("client_gamecard_skill_24") + Mathf.Abs(_skill.sp_damage()) + "\n";
            }
            else
            {
                info += DataSet.text("client_gamecard_skill_25") + Mathf.Abs(_skill.sp_damage()) + "\n";
            }
        }

        // Buff lines appear only for positive values. atkF and maxhpF are shown as percentages,
        // and the others as flat numbers.
        if (_skill.atkF() > 0)
        {
            info += DataSet.text("client_gamecard_skill_26") + (int)(_skill.atkF() * 100) + "%\n";
        }
        if (_skill.pdefPlus() > 0)
        {
            info += DataSet.text("client_gamecard_skill_27") + _skill.pdefPlus() + "\n";
        }
        if (_skill.mdefPlus() > 0)
        {
            info += DataSet.text("client_gamecard_skill_28") + _skill.mdefPlus() + "\n";
        }
        if (_skill.evaPlus() > 0)
        {
            info += DataSet.text("client_gamecard_skill_29") + _skill.evaPlus() + "\n";
        }
        if (_skill.hitPlus() > 0)
        {
            info += DataSet.text("client_gamecard_skill_30") + _skill.hitPlus() + "\n";
        }
        if (_skill.criticalPlus() > 0)
        {
            info += DataSet.text("client_gamecard_skill_31") + _skill.criticalPlus() + "\n";
        }
        if (_skill.maxhpF() > 0)
        {
            info += DataSet.text("client_gamecard_skill_32") + (int)(_skill.maxhpF() * 100) + "%\n";
        }
        // 状态增加
        if (_skill.statePlus1() != 0)
        {
            // The state's probability becomes a percentage inserted into the format text, followed
            // by the state's name and description from the state config.
            info += string.Format(DataSet.text("client_gamecard_skill_33"), (int)(_skill.prob1() * 100)) + DataSet.GetState(_skill.statePlus1()).name
                + ":" + DataSet.GetState(_skill.statePlus1()).description + "\n";
        }
        if (_skill.statePlus2() != 0)
        {
            info += string.Format(DataSet.text("client_gamecard_skill_34"), (int)(_skill.prob2() * 100)) + DataSet.GetState(_skill.statePlus2()).name
                + ":" + DataSet.GetState(_skill.statePlus2()).description + "\n";
        }
        return info;
    }

}
