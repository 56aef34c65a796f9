/*
 * Tracks the local player's arena state on the client: the queued and real-battle card slots,
 * battle logs, rank, score and two timers. ArenaMemberInfo is a plain description of another
 * member, as sent in a ready notice, and totals fc over its own inline card data. GameArenaMember
 * restores its links in OnSerialize, then moves between idle, searching (start) and matched
 * (ready) as server messages reach ProcessNetMessage. UpdateWaitTime advances the timer that
 * belongs to whichever flag is set. Each handled message is passed on under a named callback only
 * after the flags change.
 */
using System;
using System.Collections.Generic;

public class ArenaMemberInfo
{
    public long id;

    public string name;

    public int level;

    public int score;

    public string icon;

    public int rank;

    public int winCount;

    public float battleCD;

    public int battleCountToday;

    public CardInfo[] cards;

    /// <summary>
    /// Sums fc over the cards array and skips null slots; cards itself must be set, or reading
    /// cards.Length throws.
    /// </summary>
    public int fc()
    {
        int result = 0;

        for (int i = 0; i < cards.Length; ++i)
            if (null != cards[i])
            {
                result += cards[i].fc;
            }

        return result;
    }
}

public class GameArenaMember : NetObject
{
    public GamePlayer player;
    public List<GameArenaLog> logs;
    /// <summary>
    /// Five slots of card object IDs; after loading, 0 marks an empty slot.
    /// </summary>
    public long[] cards;
    public int rank;
    public int winCount;
    public bool start;
    public bool ready;
    public int score;
    /// <summary>
    /// waitTimer counts up while searching, and readyTimer counts down while matched.
    /// </summary>
    public float waitTimer;
    public float av_wait_time;
    public float readyTimer;
    public long[] realbattle_cards;
    public float arenaBattleCD;
    public int arenaBattleCountToday;
    public static int MAX_LOG_COUNT = 10;

    public class Msg_c2s_Start
    {
        public bool shake;
    }

    public class Msg_s2c_StartAck
    {
        public string error;
        public float av_wait_time;
    }

    public class Msg_s2c_LeaveAck
    {
        public string error;
    }

    public class Msg_s2c_ReadyAck
    {
        public string error;
        public string scene;
    }

    public class Msg_s2c_NotifyReady
    {
        public ArenaMemberInfo target;
    }

    /// <summary>
    /// Enum order gives the integer message codes, so inserting or reordering members changes what
    /// is sent and matched.
    /// </summary>
    public enum MsgType
    {
        eMT_c2s_Start,
        eMT_s2c_StartAck,
        eMT_s2c_NotifyReady,
        eMT_s2c_NotifyRestart,
        eMT_c2s_Ready,
        eMT_s2c_ReadyAck,
        eMT_c2s_Leave,
        eMT_s2c_LeaveAck,
        eMT_s2c_AddLog,
        eMT_c2s_ChangeRealBattleGroup,
        eMT_s2c_ChangeRealBattleGroupAck,
        eMT_c2s_ClearArenaVideoCheckState,
    }

    override public int GetClassType()
    {
        return ClassType.ClassType_GameArenaMember;
    }

    public GameArenaMember()
    {
        this.cards = new long[5];
        this.logs = new List<GameArenaLog>();
        this.realbattle_cards = new long[5];
    }

    /// <summary>
    /// Advances the timers by RealTime.deltaTime. waitTimer grows only while start is set, and
    /// readyTimer shrinks only while ready is set and is clamped at zero; for example, 0.01 minus a
    /// 0.02 step gives -0.01, which is stored as 0.
    /// </summary>
    public void UpdateWaitTime()
    {
        if (this.start)
        {
            this.waitTimer += RealTime.deltaTime;
        }

        if (this.ready)
        {
            this.readyTimer -= RealTime.deltaTime;
            if (this.readyTimer < 0)
                this.readyTimer = 0f;
        }
    }

    /// <summary>
    /// Looks up each stored card ID as a live GameCard and adds its fc; an ID that finds no card
    /// adds nothing.
    /// </summary>
    public int fc()
    {
        int result = 0;

        for (int i = 0; i < cards.Length; ++i)
        {
            var card = ObjectManager.Find<GameCard>(cards[i]);

            if (null != card)
            {
                result += card.fc();
            }
        }

        return result;
    }

    public override void OnSerialize(bool load, Serialize s, Document.SNode node)
    {
        base.OnSerialize(load, s, node);

        if (load)
        {
            // Links in the document are saved IDs, which the serializer resolves back to live
            // objects.
            this.player = (GamePlayer)s.ResolveLinkID(node.get("player", 0L));

            var ls = node.get("logs", new long[0]);
            this.logs.Clear();
            for (int i = 0; i < ls.Length; ++i)
            {
                this.logs.Add((GameArenaLog)s.ResolveLinkID(ls[i]));
            }

            // Card links are resolved and then stored as the objects' runtime IDs, so the arrays
            // hold IDs that ObjectManager can find; an unresolved link becomes 0.
            var cs = node.get("cards", new long[5]);
            for (int i = 0; i < cs.Length; ++i)
            {
                var data = s.ResolveLinkID(cs[i]);

                if (null != data)
                    this.cards[i] = data.GetID();
                else
                    this.cards[i] = 0;
            }

            var rcs = node.get("real_cards", new long[5]);
            for (int i = 0; i < rcs.Length; ++i)
            {
                var data = s.ResolveLinkID(rcs[i]);

                if (null != data)
                    this.realbattle_cards[i] = data.GetID();
                else
                    this.realbattle_cards[i] = 0;
            }

            // battleCD is stored as a double and narrowed to a float.
            this.arenaBattleCD = (float)node.get("battleCD", (double)this.arenaBattleCD);
            this.arenaBattleCountToday = node.get("battleCountToday", this.arenaBattleCountToday);
            this.winCount = node.get("winCount", this.winCount);
            this.rank = node.get("rank", this.rank);
        }
    }

    public override void ProcessNetMessage(Msg msg)
    {
        // Base handling runs first, then the switch updates state for the known types; any other
        // type falls through unchanged.
        base.ProcessNetMessage(msg);

        switch ((MsgType)msg.Type)
        {
            case MsgType.eMT_s2c_LeaveAck:
                {
                    this.waitTimer = 0f;
                    this.start = false;
                    this.ready = false;
                    this.SendMessage("OnLeaveAck", msg);
                }
                break;
            // Reads the body as a ready ack. Without an error, the member stops searching, becomes
            // matched and starts the ready countdown from DataSet.world.arena2_wait_time.
            case MsgType.eMT_s2c_NotifyReady:
                {
                    var ready = msg.BodyToObject<Msg_s2c_ReadyAck>();
                    if (string.IsNullOrEmpty(ready.error))
                    {
                        this.waitTimer = 0f;
                        this.start = false;
                        this.ready = true;
                        this.readyTimer = DataSet.world.arena2_wait_time;
                    }
                    this.SendMessage("OnNotifyReady", msg);
                }
                break;
            case MsgType.eMT_s2c_NotifyRestart:
                {
                    this.start = true;
                    this.ready = false;
                    this.SendMessage("OnNotifyRestart", msg);
                }
                break;
            // A failed start clears both flags, so the member stays idle.
            case MsgType.eMT_s2c_StartAck:
                {
                    var start = msg.BodyToObject<Msg_s2c_StartAck>();
                    if (string.IsNullOrEmpty(start.error))
                    {
                        this.start = true;
                        this.ready = false;
                        this.av_wait_time = start.av_wait_time;
                    }
                    else
                    {
                        this.start = false;
                        this.ready = false;
                    }
                    this.SendMessage("OnStartAck", msg);
                }
                break;
            // A successful ready ack clears both flags and the wait timer, which ends matchmaking
            // for this member.
            case MsgType.eMT_s2c_ReadyAck:
                {
                    var ready = msg.BodyToObject<Msg_s2c_ReadyAck>();
                    if (string.IsNullOrEmpty(ready.error))
                    {
                        this.waitTimer = 0f;
                        this.start = false;
                        this.ready = false;
                    }
                    this.SendMessage("OnReadyAck", msg);
                }
                break;
            // Appends the log object that is already registered under the sent ID.
            case MsgType.eMT_s2c_AddLog:
                {
                    var e = msg.BodyToObject<Msg_s2c_AddLog>();
                    this.logs.Add(ObjectManager.Find<GameArenaLog>(e.logId));
                }
                break;
        }
    }

    public class Msg_s2c_AddLog
    {
        public long logId;
    }
}
