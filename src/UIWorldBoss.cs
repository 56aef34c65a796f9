/*
 * Drives the world boss screen through GameWorld messages. Every button sends its request through
 * Send, which also shows the waiting UI, and each matching ack handler hides it again.
 * OnGetBossInfoAck repaints the labels and rebuilds the damage rank rows. The other acks go
 * through Refresh, which asks for the boss again on success, so the screen changes only after that
 * second reply arrives. Open and Close keep a single instance under the UI root.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// World boss: the boss's hp, the player's damage, rank, cooldown and buff, the time left and the
/// damage rank (CallBossDamageRank rows), all from W 87; attack (W 89) with the player's team,
/// buff (W 91), reset the cooldown (W 93) and auto attack (W 127) refresh it.
/// </summary>
public class UIWorldBoss : MonoBehaviour {
    public DetailBubble detailbub;
    public UILabel bosshp;
    public UILabel mydamage;
    public UILabel myrank;
    public UILabel mycd;
    public UILabel mybuff;
    public UILabel timeleft;
    public GameObject father;
    public GameObject son;
    public UIImageButton btnattack;
    public UIImageButton btnbuff;
    public UIImageButton btnresetcd;
    public UIImageButton btnauto;
    public UIImageButton btnback;

    private List<CallBossDamageRank> rankobj = new List<CallBossDamageRank>();

    public static UIWorldBoss Instance;

    void Start()
    {
        UIEventListener.Get(btnattack.gameObject).onClick = OnAttack;
        UIEventListener.Get(btnbuff.gameObject).onClick = OnBuff;
        UIEventListener.Get(btnresetcd.gameObject).onClick = OnResetCD;
        UIEventListener.Get(btnauto.gameObject).onClick = OnAuto;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        GetBossInfo();
    }

    /// <summary>
    /// Every request is addressed to GameWorld's id and shows the waiting UI. The ack handlers
    /// below are the only place where it is hidden.
    /// </summary>
    void Send(GameWorld.MsgType type, object body)
    {
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)type, body);
        Engine.ShowWaitingUI();
    }

    void GetBossInfo()
    {
        Send(GameWorld.MsgType.eMT_c2s_GetBossInfo, null);
    }

    void OnAttack(GameObject go)
    {
        GameWorld.Msg_c2s_AttackBoss m = new GameWorld.Msg_c2s_AttackBoss();
        // The player's current Group goes with the request; the panel itself never chooses a team.
        m.group = GamePlayer.LocalPlayer.Group;
        Send(GameWorld.MsgType.eMT_c2s_AttackBoss, m);
    }

    void OnBuff(GameObject go)
    {
        GameWorld.Msg_c2s_AddBuff m = new GameWorld.Msg_c2s_AddBuff();
        m.type = 1;
        Send(GameWorld.MsgType.eMT_c2s_AddBuff, m);
    }

    void OnResetCD(GameObject go)
    {
        Send(GameWorld.MsgType.eMT_c2s_ResetCD, null);
    }

    void OnAuto(GameObject go)
    {
        GameWorld.Msg_c2s_AutoAttackBoss m = new GameWorld.Msg_c2s_AutoAttackBoss();
        m.playerId = (int)GamePlayer.LocalPlayer.GetID();
        Send(GameWorld.MsgType.eMT_c2s_autoAttackBoss, m);
    }

    void OnBack(GameObject go)
    {
        Close();
        // The panel is destroyed before MainTable opens, so the next Open builds a fresh one.
        MainTable.Open();
    }

    /// <summary>
    /// An error shows in a dialog and changes nothing; otherwise the boss is asked for again.
    /// </summary>
    bool Refresh(string error)
    {
        // Hidden first, because GetBossInfo below shows it again for the follow-up request.
        Engine.HideWaitingUI();
        if (!string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.GetErrorString(error));
            return false;
        }
        // Success only sends a new request. The labels change when its answer reaches
        // OnGetBossInfoAck.
        GetBossInfo();
        return true;
    }

    public void OnGetBossInfoAck(Msg msg)
    {
        // On an error the last shown values and rank rows stay as they were.
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_GetBossInfoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetBossInfoAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        // Hp shows as current over max, for example 750 and 1000 give "750/1000".
        bosshp.text = string.Format("{0}/{1}", ack.boss_hp, ack.boss_maxhp);
        mydamage.text = ack.my_damage.ToString();
        myrank.text = ack.my_rank.ToString();
        // Cooldown and time left arrive as floats, and the int casts cut them toward zero, so 12.9
        // seconds shows as 12.
        mycd.text = ((int)ack.my_cd).ToString();
        mybuff.text = ack.my_buff;
        timeleft.text = ((int)ack.time_left).ToString();
        // All old rows are destroyed before the new ones are built, so the list always matches the
        // latest rank.
        foreach (CallBossDamageRank row in rankobj)
        {
            Destroy(row.gameObject);
        }
        rankobj.Clear();
        for (int i = 0; i < ack.rank.Length; i++)
        {
            CallBossDamageRank row = NGUITools.AddChild(father, son).GetComponent<CallBossDamageRank>();
            // Rows stack downward 80 units apart: rank index 0 sits at y = 0 and index 2 at y =
            // -160.
            row.transform.localPosition = new Vector3(0, -80 * i, 0);
            row.index = i;
            row.DamageRankInfo(ack.rank[i]);
            rankobj.Add(row);
        }
    }

    public void OnAttackBossAck(Msg msg)
    {
        GameWorld.Msg_s2c_AttackBossAck ack = msg.BodyToObject<GameWorld.Msg_s2c_AttackBossAck>();
        // The gold dialog opens only when Refresh reports success, and by then Refresh has already
        // sent the next boss request.
        if (Refresh(ack.error))
        {
            // The localized "ui_boss_gold" text is used as a format string, with ack.gold as
            // argument 0.
            UIDialog.Open(string.Format(DataSet.text("ui_boss_gold"), ack.gold));
        }
    }

    public void OnAddBuffAck(Msg msg)
    {
        // The buff, reset and auto acks carry only an error. All three go through Refresh, so a
        // success re-reads the boss.
        Refresh(msg.BodyToObject<GameWorld.Msg_s2c_AddBuffAck>().error);
    }

    public void OnResetCDAck(Msg msg)
    {
        Refresh(msg.BodyToObject<GameWorld.Msg_s2c_ResetCDAck>().error);
    }

    public void OnAutoAttackBossAck(Msg msg)
    {
        Refresh(msg.BodyToObject<GameWorld.Msg_s2c_AutoAttackBossAck>().error);
    }

    /// <summary>
    /// Returns the live panel if there is one; otherwise it instantiates the prefab once under the
    /// UI root, and its Start then asks for the boss.
    /// </summary>
    public static UIWorldBoss Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIWorldBoss") as GameObject).GetComponent<UIWorldBoss>();
        return Instance;
    }

    /// <summary>
    /// Clearing Instance after the destroy lets the next Open build a new panel instead of
    /// returning a destroyed one.
    /// </summary>
    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
