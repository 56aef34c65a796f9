using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A battler played by one of a player's cards: its name, stats, skills and looks are the card's,
/// with the card's equipment included.
/// </summary>
public class GameCharactor : GameBattler
{
    public GameCard card;
    // Set for the factory preview, where no group marker is wanted.
    public bool hide_group;

    public override int GetClassType()
    {
        return ClassType.GameCharactor;
    }

    public void InitCreate(GameCard card, battle.Group group)
    {
        this.card = card;
        this.group = group;
        alise = string.Empty;
        Reset();
    }

    public override void Start()
    {
        base.Start();
        LoadModel(resource());
        if (!hide_group)
        {
            groupObject = (GameObject)Instantiate(battle.BattleResourceCache.LoadResource<GameObject>("GroupFlag"));
            groupObject.transform.parent = transform;
            groupObject.transform.localPosition = Vector3.zero;
            groupObject.renderer.material.color = group.color;
        }
        if (Level.Instance != null)
        {
            _uiAction = UIActionNew.Create();
            _uiAction.Init(this);
        }
    }

    /// <summary>
    /// The walk itself is played by PlayAction_Move; this puts the battler on the last cell of the
    /// path, facing the last step.
    /// </summary>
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
            card = owner.ResolveLinkID(node.get("card", (long)0)) as GameCard;
        }
        else
        {
            node.put("card", owner.SaveLinkID(card));
        }
    }

    public override string name() { return card.GetName(); }
    public override int level() { return card.level(); }
    public override int star() { return card.star(); }
    public override int quality() { return card.quality(); }
    public override int patkCorrect() { return card.patkCorrect(); }
    public override int matkCorrect() { return card.matkCorrect(); }
    public override int catkCorrect() { return card.catkCorrect(); }
    public override int pdmgCorrect() { return card.pdmgCorrect(); }
    public override int mdmgCorrect() { return card.mdmgCorrect(); }
    public override int cdmgCorrect() { return card.cdmgCorrect(); }
    public override int criticalDmgCorrect() { return card.criticalDmgCorrect(); }
    public override Skill skill1() { return card.skill1(); }
    public override Skill skill2() { return card.skill2(); }
    public override Skill skill3() { return card.skill3(); }
    public override Skill skill4() { return card.skill4(); }
    public override string resource() { return card.resource(); }
    public override string icon1() { return card.icon1(); }
    public override string icon2() { return card.icon2(); }
    public override string AI() { return card.AI(); }
    // The pilot's picture, shown beside what the unit says.
    public override string halfBody() { return card.icon2(); }

    // The card's totals (equipment, suit and skills included); battle states come on top.
    public override int base_maxhp() { return card.maxhp(); }
    public override int base_maxen() { return card.maxen(); }
    public override int base_maxsp() { return card.maxsp(); }
    public override int base_movement() { return card.movement(); }
    public override int base_atk() { return card.atk(); }
    public override int base_pdef() { return card.pdef(); }
    public override int base_mdef() { return card.mdef(); }
    public override int base_hit() { return card.hit(); }
    public override int base_eva() { return card.eva(); }
    // The card's mobility (the "dex" of the robot screen) orders the turns.
    public override int base_speed() { return card.mc(); }
    public override int base_critical() { return card.critical(); }
    public override int base_hp_recover() { return card.hp_recover(); }
    public override int base_en_recover() { return card.en_recover(); }
    public override int base_rage_recover() { return card.rage_recover(); }
}
