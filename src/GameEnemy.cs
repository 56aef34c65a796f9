using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A monster: a config_card row played at a given level and star, without equipment. Its skills
/// are the row's attack skill and weapon skill and the two skills of the row's driver. monster is
/// the id the level's enemy groups name, _items the item ids it drops. It stays hidden until the
/// map summons it (OnSummon).
/// </summary>
public class GameEnemy : GameBattler
{
    public int monster;
    public int[] _items = new int[0];
    int _card;
    int _level = 1;
    int _star = 1;
    Skill[] _skills;

    config_card data
    {
        get { return DataSet.GetCard(_card); }
    }

    config_driver driver
    {
        get { return DataSet.GetDriver(data.driver_id); }
    }

    public override int GetClassType()
    {
        return ClassType.GameEnemy;
    }

    void Awake()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// A defense enemy "icon,soldier,pickcard,rarity": icon is the monster id, soldier its level,
    /// pickcard the card row it plays and rarity its star. It joins the map's last group, the
    /// enemy side.
    /// </summary>
    public void InitCreate(GameMap map, int icon, int soldier, int pickcard, int rarity)
    {
        this.map = map;
        monster = icon;
        _level = soldier;
        _card = pickcard;
        _star = rarity;
        group = map.GetGroup(map.groups.Count);
        alise = string.Empty;
        Reset();
    }

    public override void Start()
    {
        base.Start();
        LoadModel(resource());
        if (Level.Instance != null)
        {
            _uiAction = UIActionNew.Create();
            _uiAction.Init(this);
        }
    }

    /// <summary>
    /// An enemy without a cell on the map (a defense enemy) is put on a random free cell.
    /// </summary>
    public override void OnSummon()
    {
        battle.BattleAStar aStar = GameMap.Instance.aStar;
        if (!aStar.IsValidCoord(x, y))
        {
            do
            {
                x = Random.Range(1, aStar.width + 1);
                y = Random.Range(1, aStar.height + 1);
            } while (!aStar.Pass(x, y));
        }
        base.OnSummon();
    }

    public override void ApplyMove(int[] path)
    {
        base.ApplyMove(path);
        List<battle.Node> nodes = GetPathList(path);
        x = nodes[nodes.Count - 1].x;
        y = nodes[nodes.Count - 1].y;
        if (path.Length > 0)
        {
            d = path[path.Length - 1];
        }
        // Marked before the listeners run, as ApplyBack clears it before they run.
        _moveEnd = true;
        OnDataChanged();
        NotifyMoveEnd();
    }

    public override void ActionAnimation(string animName) { PlayAnimation(animName); }
    public override void SetEvaState(bool evaState) { SetEva(evaState); }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        base.OnSerialize(load, owner, node);
        if (load)
        {
            monster = node.get("monster", monster);
            _card = node.get("card", _card);
            _level = node.get("level", _level);
            _star = node.get("star", _star);
            _items = node.get("items", _items);
            _skills = null;
        }
        else
        {
            node.put("monster", monster);
            node.put("card", _card);
            node.put("level", _level);
            node.put("star", _star);
            node.put("items", _items);
        }
    }

    /// <summary>
    /// Built once, so each slot keeps returning the same Skill (callers compare them).
    /// </summary>
    Skill skill(int index)
    {
        if (_skills == null)
        {
            config_driver dr = driver;
            int[] ids = { data.attackSkill, data.skill1, dr == null ? 0 : dr.skill1, dr == null ? 0 : dr.skill2 };
            _skills = new Skill[ids.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                _skills[i] = new Skill();
                _skills[i].InitCreate(ids[i], 1, true);
            }
        }
        return _skills[index];
    }

    public override string name() { return data.name; }
    public override int level() { return _level; }
    public override int star() { return _star; }
    public override int quality() { return data.quality; }
    public override int patkCorrect() { return data.patkCorrect; }
    public override int matkCorrect() { return data.matkCorrect; }
    public override int catkCorrect() { return data.catkCorrect; }
    public override int pdmgCorrect() { return data.pdmgCorrect; }
    public override int mdmgCorrect() { return data.mdmgCorrect; }
    public override int cdmgCorrect() { return data.cdmgCorrect; }
    public override int criticalDmgCorrect() { return data.criticalDmgCorrect; }
    public override Skill skill1() { return skill(0); }
    public override Skill skill2() { return skill(1); }
    public override Skill skill3() { return skill(2); }
    public override Skill skill4() { return skill(3); }
    public override string resource() { return data.resource; }
    public override string icon1() { return data.icon1; }
    public override string icon2() { return driver == null ? string.Empty : driver.icon; }
    public override string AI() { return data.AI; }
    public override string halfBody() { return icon2(); }

    // Level and star scale hp and attack as GameCard.base_maxhp and base_atk do.
    public override int base_maxhp()
    {
        return (int)((data.maxHp1 + (_level - 1) * data.maxHp2) * (1 + (_star - 1) * DataSet.world.card_star_hp_rate));
    }
    public override int base_atk()
    {
        return (int)((data.atk1 + (_level - 1) * data.atk2) * (1 + (_star - 1) * DataSet.world.card_star_atk_rate));
    }
    public override int base_maxen() { return data.en1; }
    public override int base_maxsp() { return data.sp; }
    public override int base_movement() { return data.movement; }
    public override int base_pdef() { return data.pdef; }
    public override int base_mdef() { return data.mdef; }
    public override int base_hit() { return data.hit; }
    public override int base_eva() { return data.eva; }
    // Mobility, as GameCard.mc().
    public override int base_speed() { return base_eva() / 100 + 90; }
    public override int base_critical() { return data.critical; }
    public override int base_hp_recover() { return 0; }
    public override int base_en_recover() { return 0; }
    public override int base_rage_recover() { return 0; }
}
