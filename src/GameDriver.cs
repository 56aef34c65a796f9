/*
 * Holds one driver's client-side progress and the messages exchanged with the server for skill
 * upgrades, training, promotion and breakthrough. The progress covers its config id, rank level,
 * kills, trained and original stat values, and two owned Skill objects. Static data comes from
 * DataSet: the driver config keyed by id supplies name, icon and breakthrough data, and the rank
 * table indexed by level supplies promotion items. A new driver needs InitCreate before its skills
 * are used, while OnSerialize restores them by link id on load. Server acks arrive in
 * ProcessNetMessage and are passed on by handler name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameDriver : NetObject
{
    public int tupo;

    public int id;
    //driver id
    public int kills;

    public int res;

    public int level;
    //军衔等级
    public int skill_plus;

    public int defense_plus;

    public int hit_plus;

    public int eva_plus;

    /// <summary>
    /// Owned by this driver: created in InitCreate, destroyed in OnDestroy and handed to the
    /// serializer in OnAddFileObject.
    /// </summary>
    Skill _skill1;

    Skill _skill2;

    public int tp_skill_plus;

    public int tp_defense_plus;

    public int tp_hit_plus;

    public int tp_eva_plus;

    public GameCard card;

    /// <summary>
    /// Base stat values; each derived stat method below adds the matching *_plus field to one of
    /// these before scaling.
    /// </summary>
    public int original_skill;
    public int original_defense;
    public int original_hit;
    public int original_eva;

    //升级请求
    public class Msg_c2s_SkillLevelUp
    {
        public long skill_id;
    }

    public class Msg_s2c_SkillLevelUpAck
    {
        public string error;
    }

    //培养请求

    public class Msg_c2s_Training
    {
        public int type;
    }

    public class Msg_s2c_TrainingAck
    {
        public string error;
    }

    //晋升请求

    public class Msg_c2s_JinSheng
    {
    }

    public class Msg_s2c_JinShengAck
    {
        public string error;
    }

    //突破请求
    public class Msg_c2s_TuPo
    {

    }

    public class Msg_c2s_TuPoAck
    {
        public string error;
    }


    /// <summary>
    /// Values are implicit ordinals from 0 and are matched against msg.Type, so inserting or
    /// reordering entries changes the number each message uses.
    /// </summary>
    public enum MsgType
    {
        eMT_c2s_SkillLevelUp,
        eMT_s2c_SkillLevelUpAck,

        eMT_c2s_Training,
        eMT_s2c_TrainingAck,

        eMT_c2s_Save,
        eMT_s2c_SaveAck,

        eMT_c2s_JinSheng,
        eMT_s2c_JinShengAck,

        Msg_c2s_TuPo,
        Msg_c2s_TuPoAck
    }

    public override int GetClassType()
    {
        return ClassType.GameDriver;
    }

    public config_military_rank GetMR()
    {
        // Rank levels count from 1 while the table counts from 0: level 1 reads entry 0, so level
        // must be at least 1 and no larger than the table size.
        return DataSet.military_rank[level-1];
    }

    public string name()
    {

        return DataSet.GetDriver(id).name;
    }

    public int BreakThroughId()
    {
        return DataSet.GetDriver(id).tupoId;
    }

    public int BreakThroughItemId()
    {
        return DataSet.GetDriver(id).tupoItem;
    }

    public int BreakThroughItemNum()
    {
        return DataSet.GetDriver(id).tupoItemNum;
    }

    public int isSuper()
    {
        return DataSet.GetDriver(id).isSuper;
    }


    public string icon()
    {
        return DataSet.GetDriver(id).icon;
    }

    public int pdef()
    {
        // Sums trained and original defense, scales by the world factor and truncates to int. pdef
        // and mdef use the same expression. For example, defense_plus 3 and original_defense 7
        // with a factor of 1.25 give (int)12.5 = 12.
        return (int)((defense_plus + original_defense) * DataSet.world.driver_gold_learn_min_value);
    }

    public int mdef()
    {
        return (int)((defense_plus + original_defense) * DataSet.world.driver_gold_learn_min_value);
    }

    public int hit()
    {
        return (int)((hit_plus + original_hit) * DataSet.world.driver_gold_learn_min_value);
    }

    public int eva()
    {
        return (int)((eva_plus + original_eva) * DataSet.world.driver_gold_learn_min_value);
    }

    public int critical()
    {
        // The critical value is scaled from the skill_plus and original_skill fields.
        return (int)((skill_plus + original_skill) * DataSet.world.driver_gold_learn_min_value);
    }

    public Skill skill1()
    {
        return _skill1;
    }

    public Skill skill2()
    {
        return _skill2;
    }

    public int GetSkillNeedKills(Skill s)
    {
        // The kill requirement comes from the skill's own config, found by the skill's id rather
        // than this driver's.
        return DataSet.GetSkill(s.id()).kills;
    }

    public void InitCreate( int id)
    {
        this.id = id;
        //create skill
        _skill1 =(Skill) ObjectManager.CreateGameObject(ClassType.Skill);
        // Each skill gets its config skill id, the value 1, and whether the driver config's hd1
        // (hd2 for the second skill) is 0.
        _skill1.InitCreate(DataSet.GetDriver(id).skill1, 1, DataSet.GetDriver(id).hd1==0);
        _skill2 = (Skill)ObjectManager.CreateGameObject(ClassType.Skill);
        _skill2.InitCreate(DataSet.GetDriver(id).skill2, 1, DataSet.GetDriver(id).hd2==0);
    }

    //destroy game object
    public override void OnDestroy()
    {
        // Destroys both skills, whether they came from InitCreate or were resolved on load.
        ObjectManager.DestroyGameObject(_skill1);
        ObjectManager.DestroyGameObject(_skill2);
    }

    //添加文件描述
    public override void OnAddFileObject(Serialize owner)
    {
        // Adds both skills to the serializer with this driver, so the skill1 and skill2 link ids
        // written in OnSerialize have objects to point at.
        owner.AddObject(_skill1);
        owner.AddObject(_skill2);
    }

   //序列化
    public override void OnSerialize(bool load, Serialize doc, Document.SNode node)
    {
        // Load and save use the same key names. Each get passes the field's current value as its
        // default, so a missing key leaves that field unchanged.
        if (load)
        {
            // References are stored as link ids; a missing key passes 0 to ResolveLinkID.
            card = (GameCard)doc.ResolveLinkID(node.get("card", (long)0));
            id = node.get("id", id);
            level = node.get("level", level);
            res = node.get("res", res);
            kills = node.get("kills", kills);
            skill_plus = node.get("skill_plus", skill_plus);
            defense_plus = node.get("defense_plus", defense_plus);
            hit_plus = node.get("hit_plus", hit_plus);
            eva_plus = node.get("eva_plus", eva_plus);

            tp_skill_plus = node.get("tp_skill_plus", tp_skill_plus);
            tp_defense_plus = node.get("tp_defense_plus", tp_defense_plus);
            tp_hit_plus = node.get("tp_hit_plus", tp_hit_plus);
            tp_eva_plus = node.get("tp_eva_plus", tp_eva_plus);
            

            _skill1 = (Skill)doc.ResolveLinkID(node.get("skill1", (long)0));
            _skill2 = (Skill)doc.ResolveLinkID(node.get("skill2", (long)0));

            original_skill = node.get("original_skill", original_skill);
            original_defense = node.get("original_defense", original_defense);
            original_hit = node.get("original_hit", original_hit);
            original_eva = node.get("original_eva", original_eva);
        }
        else
        {
            node.put("card", doc.SaveLinkID(card));
            node.put("id", id);
            node.put("level", level);
            node.put("res", res);
            node.put("kills", kills);
            node.put("skill_plus", skill_plus);
            node.put("defense_plus", defense_plus);
            node.put("hit_plus", hit_plus);
            node.put("eva_plus", eva_plus);

            node.put("tp_skill_plus", tp_skill_plus);
            node.put("tp_defense_plus", tp_defense_plus);
            node.put("tp_hit_plus", tp_hit_plus);
            node.put("tp_eva_plus", tp_eva_plus);

            node.put("skill1", doc.SaveLinkID(_skill1));
            node.put("skill2", doc.SaveLinkID(_skill2));

            node.put("original_skill", original_skill);
            node.put("original_defense", original_defense);
            node.put("original_hit", original_hit);
            node.put("original_eva", original_eva);
        }
    }

    public override void ProcessNetMessage(Msg msg)
    {
        // The base handler runs first for every message. The switch then forwards the acks below
        // by method name, and any other type does nothing more here.
        base.ProcessNetMessage(msg);

        switch ((GameDriver.MsgType)msg.Type)
        {
            case GameDriver.MsgType.eMT_s2c_SaveAck:
                {
                    // The save ack reaches its handler without the message, unlike the other acks,
                    // which pass msg along.
                    SendMessage("OnSaveAck");
                    break;
                }
            case GameDriver.MsgType.eMT_s2c_SkillLevelUpAck:
                {
                    SendMessage("OnSkillUpAck", msg);
                    break;
                }
            case GameDriver.MsgType.eMT_s2c_TrainingAck:
                {
                    SendMessage("OnDevelopAck", msg);
                    break;
                }

            case GameDriver.MsgType.eMT_s2c_JinShengAck:
                {
                    Debug.Log("晋级消息");
                    SendMessage("OnJinShengAck", msg);
                    break;
                }
            // The handler name sent here is OnTuPAck, and listeners must use exactly that name.
            case GameDriver.MsgType.Msg_c2s_TuPoAck:
                {
                    Debug.Log("突破的信息");
                   SendMessage("OnTuPAck", msg);
                    break;
                }
        }
    }

    /// <summary>
    /// Parses the current rank's jinsheng_item, a comma-separated list of id:count pairs, and
    /// returns the ids in order; for example, "101:2,205:5" gives [101, 205]. UpNum parses the same
    /// string for the counts, so the two lists line up by index.
    /// </summary>
    public List<int> UpItem()
    {
        List<int> items = new List<int>();
        string item = GetMR().jinsheng_item;
        // A null or empty item string gives an empty list instead of a parse error.
        if (!String.IsNullOrEmpty(item))
        {
            foreach (var pair in item.Split(','))
            {
                string[] idAndCount = pair.Split(':');
                items.Add(int.Parse(idAndCount[0]));
            }
        }
        return items;
    }

    public List<int> UpNum()
    {
        List<int> items = new List<int>();
        string item = GetMR().jinsheng_item;
        if (!String.IsNullOrEmpty(item))
        {
            foreach (var pair in item.Split(','))
            {
                string[] idAndCount = pair.Split(':');
                // Takes the part after the colon, so "101:2,205:5" yields [2, 5]. A pair without a
                // colon throws here, and a non-numeric part makes int.Parse throw.
                items.Add(int.Parse(idAndCount[1]));
            }
        }
        return items;
    }

}
