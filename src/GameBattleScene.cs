/*
 * Holds a battle between two groups of battlers, together with its recorded list of actions, and
 * saves and loads that list as a video. GetBattler addresses battlers by one interleaved index;
 * the battlers are saved as link IDs and destroyed with the scene. SerializeVideo rebuilds the
 * action list from child nodes by picking an Action subclass from each node's type value. It then
 * lets that subclass read its own fields on top of the base type and user.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBattleScene : GameScene
{
    GamePlayer _player;
    public GameBattler[] BattleGroupA;
    public GameBattler[] BattleGroupB;
    private List<Action> _actions;

    public List<Action> Actions { get { return _actions; } }
    public static GameBattleScene Scene;

    public static int MAX_BATTLE_TUNS = 30;
    /// <summary>
    /// Every subclass reads and writes type and user through base.OnSerialize before handling its
    /// own fields.
    /// </summary>
    public class Action
    {
        public int type;
        public int user;

        public virtual void OnSerialize(bool load, Document.SNode node)
        {
            if (load)
            {
                this.type = node.get("type", this.type);
                this.user = node.get("user", this.user);
            }
            else
            {
                node.put("type", this.type);
                node.put("user", this.user);
            }
        }
    }

    /// <summary>
    /// These fields are private and are set only through serialization.
    /// </summary>
    public class StateAction : Action
    {
        int target;
        int stateId;

        public override void OnSerialize(bool load, Document.SNode node)
        {
            base.OnSerialize(load, node);
            if (load)
            {
                this.target = node.get("target", this.target);
                this.stateId = node.get("stateId", this.stateId);
            }
            else
            {
                node.put("target", this.target);
                node.put("stateId", this.stateId);
            }
        }
    }

    public class AddTunAction : Action
    {

    }

    /// <summary>
    /// On load, items is replaced with a fresh list; saving calls items.ToArray, so items must be
    /// set first.
    /// </summary>
    public class BattleResultAction : Action
    {
        public bool result;
        public int star;
        public int score;
        public List<int> items;

        public override void OnSerialize(bool load, Document.SNode node)
        {
            base.OnSerialize(load, node);
            if (load)
            {
                this.result = node.get("result", this.result);
                this.star = node.get("star", this.star);
                this.score = node.get("score", this.score);
                this.items = new List<int>();
                this.items.AddRange(node.get("items", new int[0]));
            }
            else
            {
                node.put("result", this.result);
                node.put("star", this.star);
                node.put("score", this.score);
                node.put("items", this.items.ToArray());
            }
        }
    }

    /// <summary>
    /// Each target result is one child node under targets, read and written in list order.
    /// </summary>
    public class SkillAction : Action
    {
        public int skillId;
        public List<battle.SkillResult> targets;

        public override void OnSerialize(bool load, Document.SNode node)
        {
            base.OnSerialize(load, node);
            if (load)
            {
                this.skillId = node.get("skillId", this.skillId);
                var nodes = node.getChildren("targets");
                this.targets = new List<battle.SkillResult>();
                for (int i = 0; i < nodes.Length; ++i)
                {
                    var snode = nodes[i];
                    var result = new battle.SkillResult();
                    result.OnSerialize(load, snode);
                    this.targets.Add(result);
                }
            }
            else
            {
                node.put("skillId", skillId);
                // putChildren allocates exactly Count nodes, which are filled in enumeration
                // order.
                var nodes = node.putChildren("targets", this.targets.Count);
                int i = 0;
                foreach (var vl in this.targets)
                {
                    var snode = nodes[i++];
                    vl.OnSerialize(load, snode);
                }
            }
        }
    }

    override public int GetClassType()
    {
        return ClassType.ClassType_GameBattleScene;
    }

    /// <summary>
    /// Even indices map to group A and odd indices to group B, each at index/2, so indices 0 to 5
    /// alternate A0, B0, A1, B1, A2, B2; for example, index 3 gives BattleGroupB[1].
    /// </summary>
    public GameBattler GetBattler(int index)
    {
        if (0 == (index % 2))
            return this.BattleGroupA[index / 2];
        return this.BattleGroupB[index / 2];
    }

    /// <summary>
    /// Destroys every non-null battler in both groups along with the scene.
    /// </summary>
    public override void OnDestroy()
    {
        for (int i = 0; i < this.BattleGroupA.Length; ++i)
        {
            if (null != this.BattleGroupA[i])
                ObjectManager.DestroyGameObject(this.BattleGroupA[i]);
        }

        for (int i = 0; i < this.BattleGroupB.Length; ++i)
        {
            if (null != this.BattleGroupB[i])
                ObjectManager.DestroyGameObject(this.BattleGroupB[i]);
        }
    }

    public void SerializeVideo(bool load, Document.SNode node)
    {
        if (load)
        {
            var nodes = node.getChildren("actions");
            this._actions = new List<Action>();
            for (int i = 0; i < nodes.Length; ++i)
            {
                var snode = nodes[i];
                // A missing type reads as -1 and, like any value outside 0 to 4, matches no case,
                // so that node is skipped.
                var type = snode.get("type", -1);
                Action action = null;

                switch (type)
                {
                    case 0:
                        action = new SkillAction();
                        break;
                    // Types 1 and 2 share StateAction; the stored type value tells them apart.
                    case 1:
                    case 2:
                        action = new StateAction();
                        break;
                    case 3:
                        action = new AddTunAction();
                        break;
                    case 4:
                        action = new BattleResultAction();
                        break;
                }

                if (null != action)
                {
                    action.OnSerialize(load, snode);
                    this._actions.Add(action);
                }
            }
        }
        else
        {
            // Saving writes each action's own type, so a round trip works only if that value
            // matches the case that builds its subclass.
            var nodes = node.putChildren("actions", this.Actions.Count);
            int i = 0;
            foreach (var vl in this.Actions)
            {
                var snode = nodes[i++];
                vl.OnSerialize(load, snode);
            }
        }
    }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        if (load)
        {

        }
        else
        {
            // Only slots 0 to 2 of each group are written, as link IDs through the serializer.
            node.put("battlerA0", owner.SaveLinkID(BattleGroupA[0]));
            node.put("battlerA1", owner.SaveLinkID(BattleGroupA[1]));
            node.put("battlerA2", owner.SaveLinkID(BattleGroupA[2]));
            node.put("battlerB0", owner.SaveLinkID(BattleGroupB[0]));
            node.put("battlerB1", owner.SaveLinkID(BattleGroupB[1]));
            node.put("battlerB2", owner.SaveLinkID(BattleGroupB[2]));
        }
    }
}
