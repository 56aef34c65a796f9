/*
 * Runs a server-driven arena fight: the client never applies a move itself but sends attack, move,
 * wait and back requests, shows the waiting UI and plays whatever actions the server sends back.
 * Start binds local characters to a PlayerController and the rest to an AIController.
 * ProcessNetMessage routes the server replies; OnAction queues each one, and a new turn (AddTun)
 * refills operator_time, which Update counts down. Auto battle is requested from the server and
 * turns on only when its ack reports no error.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;

public class GameMapArena2 : GameMapHand
{
    /// <summary>
    /// The opposing player, saved and restored as a link id.
    /// </summary>
    public GamePlayer _defender;

    /// <summary>
    /// Seconds left in the player's turn; it is refilled from arena2_action_time at Start and on
    /// every AddTun action, counted down to 0 in Update and saved as waitTimer.
    /// </summary>
    public float operator_time = 0;

    public override int GetClassType() { return ClassType.GameMapArena2; }
    public override string GetBGS()
    {
        return DataSet.world.arena_bgs;
    }

    public override void Start()
    {
        base.Start();

        foreach (GameActor a in aStar._actors)
        {
            GameCharactor c = a as GameCharactor;
            if (c != null)
            {
                if (c.group == this.LocalPlayerGroup)
                {
                    PlayerController pc = new PlayerController();
                    pc.Bind(c);
                }
                else
                {
                    AIController ai = new AIController();
                    ai.Bind(c);
                }
            }
        }

        operator_time = DataSet.world.arena2_action_time;
        // The turn animation starts for the camp whose turn it is.
        UITunAnim.Instance.StartAnim(GetGroup(PlayCamp));

        foreach (GameActor a in aStar._actors)
        {
            // The first battler found in the local group becomes the starting target, and the
            // return stops the search there.
            if (a as GameBattler != null && LocalPlayerGroup != null && (a as GameBattler).group.id == LocalPlayerGroup.id)
            {
                target = a as GameBattler;
                return;
            }
        }
    }

    public override void Update()
    {
        // Base Update is not called: queued actions play first and input is read only when none
        // are left, so the player cannot act while server actions are still playing.
        UpdateActions();

        if (actions.Count == 0)
        {
            ProcessInput();
        }

        if (operator_time > 0)
        {
            // Uses RealTime.deltaTime and clamps at 0, so the saved timer is never negative.
            operator_time -= RealTime.deltaTime;
            if (operator_time <= 0)
            {
                operator_time = 0;
            }
        }
    }

    public override void OnSerialize(bool load, Serialize s, Document.SNode node)
    {
        base.OnSerialize(load, s, node);

        if (load)
        {
            _defender = (GamePlayer)s.ResolveLinkID(node.get("defender", (long)0));
            // Stored as a double and cast back to float; a missing key keeps the current value.
            operator_time = (float)node.get("waitTimer", (double)operator_time);
        }
        else
        {
            node.put("defender", s.SaveLinkID(_defender));
            node.put("waitTimer", (double)operator_time);
        }
    }

    public override void ProcessNetMessage(Msg msg)
    {
        base.ProcessNetMessage(msg);

        switch ((MsgType)msg.Type)
        {
            case MsgType.eMT_s2c_Action:
                OnAction(msg);
                break;
            case MsgType.eMT_s2c_AutoBattleAck:
                OnAutoBattleAck(msg);
                break;
        }
    }

    private void OnAction(Msg msg)
    {
        Engine.HideWaitingUI();

        Msg_s2c_Action m = msg.BodyToObject<GameMapArena2.Msg_s2c_Action>();
        // The action arrives as JSON text in data and is parsed under the node name "action"
        // before it joins the queue.
        JSDocument.JSNode node = new JSDocument.JSNode("action", m.data);
        battle.Action ac = LoadAction( node );
        actions.Add(ac);

        if (ac.type == (int)ActionType.AddTun)
        {
            operator_time = DataSet.world.arena2_action_time;
        }
    }

    private void OnAutoBattleAck(Msg msg)
    {
        Engine.HideWaitingUI();
        Msg_s2c_AutoBattleAck m = msg.BodyToObject<Msg_s2c_AutoBattleAck>();
        // A non-empty error is shown in a dialog, and AI control stays as it was.
        if (!string.IsNullOrEmpty(m.error))
        {
            UIDialog.Open(DataSet.GetErrorString(m.error), null, null);
        }
        else
        {
            GameMap.IsAIControl = true;
        }
    }

    /// <summary>
    /// Each Implement override only sends a request and shows the waiting UI; the map changes when
    /// the server's action comes back and OnAction hides the UI.
    /// </summary>
    protected override void AttackImplement(GameBattler attacker, int x, int y, Skill skill)
    {
        Msg_c2s_Attack msg = new Msg_c2s_Attack();
        msg.battler = attacker.GetID();
        msg.targetx = x;
        msg.targety = y;
        msg.skillId = skill.GetID();

        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_Skill, msg);

        Engine.ShowWaitingUI();
    }

    protected override void MoveImplement(GameBattler battler, int[] path)
    {
        Msg_c2s_Move msg = new Msg_c2s_Move();
        msg.battler = battler.GetID();
        msg.path = path;
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_Move, msg);
        Engine.ShowWaitingUI();
    }

    protected override void WaitImplement(GameBattler battler)
    {
        Msg_c2s_Wait msg = new Msg_c2s_Wait();
        msg.battler = battler.GetID();
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_ActionEnd, msg);

        Engine.ShowWaitingUI();
    }

    protected override void BackImplement(GameBattler battler)
    {
        Msg_c2s_Back msg = new Msg_c2s_Back();
        msg.battler = battler.GetID();
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_Back, msg);
        Engine.ShowWaitingUI();
    }

    private void SelectMyTarget()
    {
        // Acts only on a manual, live turn of the local camp: it keeps the target while it is an
        // own battler that has not ended its action, and otherwise picks a new one.
        if (IsAIControl == false && IsPlayVideo == false && PlayCamp == LocalPlayerGroup.id)
        {
            if (target == null || (target != null && (target.actionEnd || target.group.id != LocalPlayerGroup.id)))
            {
                target = SelectTarget();
            }
            else
                target = target;
        }
    }
    protected override void OnPlayActionEnd(battle.Action ac)
    {
        // Base is not called here; the step, path and range shown for the finished action are
        // cleared.
        _actionStep = ActionStep.eAS_None;
        ClearPath();
        ClearRange();

        // In a live game, a new turn hands control back to the player, so a target is picked for
        // that turn.
        if (ac.type == (int)ActionType.AddTun && IsPlayVideo == false)
        {
            IsAIControl = false;
            SelectMyTarget();
        }

        if (IsAIControl == false && IsPlayVideo == false)
        {
            SelectMyTarget();
        }
    }

    public override void SetAIControl(bool ai)
    {
        // The request always asks for auto battle, whatever ai holds; GameMap.IsAIControl is set
        // only when the ack arrives without an error.
        Msg_c2s_AutoBattle msg = new Msg_c2s_AutoBattle();
        msg.auto_battle = true;
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_AutoBattle, msg);

        UIPanelBattler.Instance.Hide();
        Engine.ShowWaitingUI();
    }

    private void OnLoadFinish()
    {
        MainTable.Open();
    }
    public override void OnReturnToMainScene()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
    }
    public override void OnExitMap()
    {
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_ExitMap, null);
    }

    public override void OnShowBattleResult(battle.BattleResultAction action)
    {
        base.OnShowBattleResult(action);
        if (UIPanelBattleSuccess.Instance != null)
        {
            List<long> charactors = new List<long>();
            foreach (GameActor a in aStar._actors)
            {
                GameCharactor c = a as GameCharactor;
                if (c != null && c.card != null)
                {
                    charactors.Add(c.card.GetID());
                }
            }

            // Arena results carry no exp or items; only the card ids of the characters on the map
            // are passed.
            UIPanelBattleSuccess.Instance.InitReward(3, 0, 0, null, charactors.ToArray(), 0);
        }
    }

    /// <summary>
    /// Values count up from 0 in declaration order and are sent as int message types, so reordering
    /// them changes the number each request is sent with.
    /// </summary>
    public enum MsgType
    {
        eMT_s2c_Action = 0,
        eMT_c2s_ActionEnd,
        eMT_c2s_Move,
        eMT_c2s_Skill,
        eMT_c2s_ExitMap,
        eMT_c2s_Back,
        eMT_c2s_AutoBattle,
        eMT_s2c_AutoBattleAck,
    }

    public class Msg_s2c_AutoBattleAck
    {
        public string error;
    }

    public class Msg_c2s_AutoBattle
    {
        public bool auto_battle;
    }

    public class Msg_s2c_Action
    {
        public string data;
    }

    public class Msg_c2s_Move
    {
        public long battler;
        public int[] path;
    }

    public class Msg_c2s_Back
    {
        public long battler;
    }

    public class Msg_c2s_Attack
    {
        public long battler;
        public long skillId;
        public int targetx;
        public int targety;
    }

    public class Msg_c2s_Wait
    {
        public long battler;
    }
}
