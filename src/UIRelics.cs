/*
 * Shows the relic levels and the keys, and sends the player's relic requests. Start wires the
 * buttons and draws once. Every button sends a request and shows the waiting UI, and the server's
 * ack comes back to one of the On...Ack methods, which go through Done to hide the wait, report an
 * error or redraw. Fight and badge requests go to GameWorld, while sweep, reset and key purchases
 * go to the local player through SendPlayer. badgelevel carries the level of the last won fight
 * from its ack to the badge request, and Open and Close keep at most one screen in Instance.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Relics: one label a wk row (its state and enemies) and the keys (item 13) left. Fight takes on
/// the first level not cleared with the team (W 104), for a key; a won level may hold a mystery
/// badge (W 106). Sweep (P 81) clears again the levels cleared before the last reset (P 79); keys
/// are bought (P 88). wk_state: 0 not cleared, 1 cleared.
/// </summary>
public class UIRelics : MonoBehaviour {
    public UILabel[] levels;
    public UILabel keys;
    public UIImageButton btnfight;
    public UIImageButton btnsweep;
    public UIImageButton btnreset;
    public UIImageButton btnbuykey;
    public UIImageButton btnbadge;
    public UIImageButton btnback;

    /// <summary>
    /// Level from the last successful fight ack, which OnBadge sends; it stays 0 until such an ack
    /// has come.
    /// </summary>
    private int badgelevel;

    public static UIRelics Instance;

    void Start()
    {
        UIEventListener.Get(btnfight.gameObject).onClick = OnFight;
        UIEventListener.Get(btnsweep.gameObject).onClick = OnSweep;
        UIEventListener.Get(btnreset.gameObject).onClick = OnReset;
        UIEventListener.Get(btnbuykey.gameObject).onClick = OnBuyKey;
        UIEventListener.Get(btnbadge.gameObject).onClick = OnBadge;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        // Hidden until a fight ack says the level holds a badge.
        btnbadge.gameObject.SetActive(false);
        Refresh();
    }

    /// <summary>
    /// Fills only as many rows as both levels and DataSet.wk have: with 5 labels and 3 wk rows,
    /// labels 4 and 5 keep their old text. A row reads, for example, "2 &lt;state text&gt;: A, B",
    /// with the state text looked up by wk_state, so wk_state needs an entry for every row filled.
    /// </summary>
    public void Refresh()
    {
        GamePlayer p = GamePlayer.LocalPlayer;
        // Current and maximum keys, e.g. 3/10.
        keys.text = string.Format("{0}/{1}", p.YS, p.GetMaxYS());
        for (int i = 0; i < levels.Length && i < DataSet.wk.Count; i++)
        {
            List<string> names = new List<string>();
            foreach (int id in DataSet.RelicsEnemiesID(DataSet.wk[i]))
            {
                names.Add(DataSet.GetCard(id).name);
            }
            levels[i].text = string.Format("{0} {1}: {2}", i + 1, DataSet.text("ui_wk_state_" + p.wk_state[i]), string.Join(", ", names.ToArray()));
        }
    }

    void OnFight(GameObject go)
    {
        GameWorld.Msg_c2s_WK_Battle m = new GameWorld.Msg_c2s_WK_Battle();
        // IndexOf gives the 0-based index of the first 0 in wk_state, so states 1,1,0,0 send level
        // 3; with every level cleared it gives -1 and level 0 is sent.
        m.level = System.Array.IndexOf(GamePlayer.LocalPlayer.wk_state, 0) + 1;
        m.group = GamePlayer.LocalPlayer.Group;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_WK_Battle, m);
        // Hidden again by Done when OnWKBattleAck arrives.
        Engine.ShowWaitingUI();
    }

    void OnBadge(GameObject go)
    {
        GameWorld.Msg_c2s_GetWKReward m = new GameWorld.Msg_c2s_GetWKReward();
        m.level = badgelevel;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetWKReward, m);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// Addresses the local player's object rather than GameWorld, and shows the wait that the
    /// matching ack's Done hides.
    /// </summary>
    void SendPlayer(GamePlayer.MsgType type, object body)
    {
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)type, body);
        Engine.ShowWaitingUI();
    }

    void OnSweep(GameObject go)
    {
        SendPlayer(GamePlayer.MsgType.eMT_c2s_SweepWK, null);
    }

    void OnReset(GameObject go)
    {
        SendPlayer(GamePlayer.MsgType.eMT_c2s_ResetWK, null);
    }

    void OnBuyKey(GameObject go)
    {
        SendPlayer(GamePlayer.MsgType.eMT_c2s_BuyYaoShiWk, new GamePlayer.Msg_c2s_BuyYaoShi());
    }

    void OnBack(GameObject go)
    {
        // This screen is destroyed before the main table opens.
        Close();
        MainTable.Open();
    }

    /// <summary>
    /// An error shows in a dialog; otherwise the labels follow the synced state.
    /// </summary>
    bool Done(string error)
    {
        // Hidden on both paths; false on error tells the caller to skip its success step.
        Engine.HideWaitingUI();
        if (!string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.GetErrorString(error));
            return false;
        }
        Refresh();
        return true;
    }

    public void OnWKBattleAck(Msg msg)
    {
        GameWorld.Msg_s2c_WK_BattleAck ack = msg.BodyToObject<GameWorld.Msg_s2c_WK_BattleAck>();
        if (Done(ack.error))
        {
            // The result comes from the local wk_state of the fought level (level 3 reads index
            // 2), not from the ack, so that copy must already show the outcome when the ack is
            // handled.
            bool win = GamePlayer.LocalPlayer.wk_state[ack.level - 1] == 1;
            UIDialog.Open(DataSet.text(win ? "ui_wk_win" : "ui_wk_lose"));
            // Remembered for OnBadge; the badge button shows only when ack.items is true.
            badgelevel = ack.level;
            btnbadge.gameObject.SetActive(ack.items);
        }
    }

    public void OnGetWKRewardAck(Msg msg)
    {
        GameWorld.Msg_s2c_GetWKRewardAck ack = msg.BodyToObject<GameWorld.Msg_s2c_GetWKRewardAck>();
        if (Done(ack.error))
        {
            // Hidden so the same badge is not asked for a second time.
            btnbadge.gameObject.SetActive(false);
            PopQuickBattleGainPanel.Open().QuickBattleResultInfo(ack.items, null, 0, ack.gold);
        }
    }

    public void OnSweepWKAck(Msg msg)
    {
        GamePlayer.Msg_s2c_SweepWKAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_SweepWKAck>();
        if (Done(ack.error))
        {
            // item_ids and item_counts are read as parallel arrays, and each id is repeated once
            // per count: ids {7, gold} with counts {2, 50} give items {7, 7} and gold 50.
            List<int> items = new List<int>();
            int gold = 0;
            for (int i = 0; i < ack.item_ids.Length; i++)
            {
                // Gold goes to the panel's gold, as the badge's reward does.
                if (ack.item_ids[i] == GamePlayer.ITEM_GOLD_ID)
                {
                    gold += ack.item_counts[i];
                    continue;
                }
                for (int n = 0; n < ack.item_counts[i]; n++)
                {
                    items.Add(ack.item_ids[i]);
                }
            }
            PopQuickBattleGainPanel.Open().QuickBattleResultInfo(items.ToArray(), null, 0, gold);
        }
    }

    public void OnResetWKAck(Msg msg)
    {
        if (Done(msg.BodyToObject<GamePlayer.Msg_s2c_ResetWKAck>().error))
        {
            UIDialog.Open(DataSet.text("ui_bss"));
        }
    }

    public void OnBuyYaoShiWKAck(Msg msg)
    {
        Done(msg.BodyToObject<GamePlayer.Msg_s2c_BuyYaoShiAck>().error);
    }

    public static UIRelics Open()
    {
        // At most one screen: a second Open returns the first.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIRelics") as GameObject).GetComponent<UIRelics>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        // Cleared so the next Open loads a new copy from Resources.
        Instance = null;
    }
}
