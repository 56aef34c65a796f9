/*
 * Drives the ranked arena screen from the local GameArenaMember and the server's arena answers.
 * Start draws the local data and asks for arena info and opponents. The public ack methods fill
 * the opponent, rank and record grids through Rows, which rebuilds a grid before its rows are
 * labelled by index. A fight or a replay stores the answer's scene and video in static fields,
 * closes the panel, and loads a level whose static callback hands them to the new GameMap. Buying
 * fights and resetting the cooldown share ShowError, which reports any error and redraws the
 * counters.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The ranked arena: own rank, wins, fights left and cooldown, the opponents with a fight button,
/// the rank list, the records with their replays, buying fights and ending the cooldown. A fight
/// and a replay load world.arena_static_map, then the server's scene (a GameMapArena) and its
/// video; the scene and video are static, as the level load destroys the panel.
/// </summary>
public class UIJJC : MonoBehaviour {
    public static UIJJC Instance;

    public UILabel labelRank;
    public UILabel labelWinCount;
    public UILabel labelCount;
    public UILabel labelCD;
    public UILabel labelFc;

    public UIImageButton btnSetGroup;
    public UIImageButton btnRank;
    public UIImageButton btnRecord;
    public UIImageButton btnBuy;
    public UIImageButton btnResetCD;
    public UIImageButton btnBack;

    public UIGrid opponentGrid;
    public GameObject opponentSon;
    public GameObject rankObject;
    public UIGrid rankGrid;
    public GameObject rankSon;
    public GameObject recordObject;
    public UIGrid recordGrid;
    public GameObject recordSon;

    List<GameObject> opponentRows = new List<GameObject>();
    List<GameObject> rankRows = new List<GameObject>();
    List<GameObject> recordRows = new List<GameObject>();

    /// <summary>
    /// These are kept across the level load for OnBattleLoaded, which runs after this panel has
    /// been destroyed.
    /// </summary>
    static string scene;
    static string video;
    /// <summary>
    /// The last replay answer, handed to GameMap.video by OnReplayLoaded; a fight leaves it
    /// untouched.
    /// </summary>
    static GameWorld.Msg_s2c_PlayVideoAck replay;

    void Start()
    {
        UIEventListener.Get(btnSetGroup.gameObject).onClick = OnBtnSetGroup;
        UIEventListener.Get(btnRank.gameObject).onClick = OnBtnRank;
        UIEventListener.Get(btnRecord.gameObject).onClick = OnBtnRecord;
        UIEventListener.Get(btnBuy.gameObject).onClick = OnBtnBuy;
        UIEventListener.Get(btnResetCD.gameObject).onClick = OnBtnResetCD;
        UIEventListener.Get(btnBack.gameObject).onClick = OnBack;
        // Local data is drawn first, so the labels are filled while the requests below wait for
        // their answers.
        RefreshInfo();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_GetArenaInfo, null);
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ArenaGetOpponent, null);
    }

    /// <summary>
    /// Fights left are the day's limit and the ones bought, less the ones fought.
    /// </summary>
    void RefreshInfo()
    {
        GameArenaMember member = GamePlayer.LocalPlayer.ArenaMember;
        labelRank.text = member.rank.ToString();
        labelWinCount.text = member.winCount.ToString();
        labelFc.text = member.fc().ToString();
        labelCD.text = string.Format(DataSet.text("ui_cd_time_1"), member.arenaBattleCD);
        // Example: a daily limit of 5, with 2 fights bought and 3 fought today, shows 4 of 7.
        int max = DataSet.world.arena_max_battle_count + GamePlayer.LocalPlayer.buyAreanFightNum;
        labelCount.text = string.Format(DataSet.text("ui_fight_count_day_2"), max - member.arenaBattleCountToday, max);
    }

    /// <summary>
    /// Destroys the old rows and adds count fresh copies of son. The list passed in is reused and
    /// returned, and callers fill row i from entry i.
    /// </summary>
    static List<GameObject> Rows(List<GameObject> rows, UIGrid grid, GameObject son, int count)
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        for (int i = 0; i < count; i++)
        {
            rows.Add(NGUITools.AddChild(grid.gameObject, son));
        }
        grid.repositionNow = true;
        return rows;
    }

    static void SetLabel(GameObject row, string name, string text)
    {
        row.transform.Find(name).GetComponent<UILabel>().text = text;
    }

    public void OnJJCPlayerInfoAck(Msg msg)
    {
        RefreshInfo();
    }

    public void OnOpponentAck(Msg msg)
    {
        ArenaMemberInfo[] opponents = msg.BodyToObject<GameWorld.Msg_s2c_GetOpponentAck>().opponents;
        Rows(opponentRows, opponentGrid, opponentSon, opponents.Length);
        for (int i = 0; i < opponents.Length; i++)
        {
            ArenaMemberInfo info = opponents[i];
            GameObject row = opponentRows[i];
            SetLabel(row, "Name", info.name);
            SetLabel(row, "Level", info.level.ToString());
            SetLabel(row, "Rank", info.rank.ToString());
            SetLabel(row, "Fc", info.fc().ToString());
            // info is declared inside the loop, so each Fight button keeps its own opponent's id.
            UIEventListener.Get(row.transform.Find("Fight").gameObject).onClick = go => Fight(info.id);
        }
    }

    void Fight(long op)
    {
        GameWorld.Msg_c2s_Battle m = new GameWorld.Msg_c2s_Battle();
        m.op = op;
        // The member's current cards are sent as the fighting team.
        m.group = GamePlayer.LocalPlayer.ArenaMember.cards;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ArenaBattle, m);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// The rewards go to PopOpponentPanel.item_b one entry an item, as the result panel counts them.
    /// </summary>
    public void OnJJCFightAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_BattleAck ack = msg.BodyToObject<GameWorld.Msg_s2c_BattleAck>();
        // A non-empty result is an error key; in that case the panel stays open.
        if (!string.IsNullOrEmpty(ack.result))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.result));
            return;
        }
        List<int> items = new List<int>();
        // reward_itemId and reward_itemNum are parallel arrays. Example: ids [10, 20] with counts
        // [2, 1] become [10, 10, 20].
        for (int i = 0; i < ack.reward_itemId.Length; i++)
        {
            for (int n = 0; n < ack.reward_itemNum[i]; n++)
            {
                items.Add(ack.reward_itemId[i]);
            }
        }
        PopOpponentPanel.item_b = items.ToArray();
        scene = ack.scene;
        video = ack.video;
        // Because the panel closes before the load, the static fields carry the battle over, not
        // the panel.
        Close();
        Engine.Instance.LoadLevelAsync(DataSet.world.arena_static_map, OnBattleLoaded);
    }

    static void OnBattleLoaded()
    {
        NetSerialize ns = new NetSerialize();
        // The stored scene string is read into a NetSerialize before the video is handed to the
        // map that the level load created.
        ns.fromJSONString(scene);
        GameMap.Instance.SerializeVideo(true, new JSDocument.JSNode("video", video));
        GameMap.Instance.CacheAllBattleSkillResource();
    }

    void OnBtnRank(GameObject go)
    {
        // The rank panel opens at once; OnRankAck fills it when the list arrives.
        rankObject.SetActive(true);
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ArenaGetRank, null);
    }

    public void OnRankAck(Msg msg)
    {
        ArenaMemberInfo[] data = msg.BodyToObject<GameWorld.Msg_s2c_GetRank>().data;
        Rows(rankRows, rankGrid, rankSon, data.Length);
        for (int i = 0; i < data.Length; i++)
        {
            SetLabel(rankRows[i], "Rank", data[i].rank.ToString());
            SetLabel(rankRows[i], "Name", data[i].name);
            SetLabel(rankRows[i], "Level", data[i].level.ToString());
            SetLabel(rankRows[i], "Fc", data[i].fc().ToString());
        }
    }

    void OnBtnRecord(GameObject go)
    {
        recordObject.SetActive(true);
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ArenaCheckLog, null);
    }

    /// <summary>
    /// The records are the member's logs, newest first, each with its replay button.
    /// </summary>
    public void OnRecordAck(Msg msg)
    {
        // The logs are copied before Reverse, so the member's own list keeps its order.
        List<GameArenaLog> logs = new List<GameArenaLog>(GamePlayer.LocalPlayer.ArenaMember.logs);
        logs.Reverse();
        Rows(recordRows, recordGrid, recordSon, logs.Count);
        for (int i = 0; i < logs.Count; i++)
        {
            GameArenaLog log = logs[i];
            GameObject row = recordRows[i];
            SetLabel(row, "Date", log.date);
            SetLabel(row, "Attacker", log.attackerName);
            SetLabel(row, "Target", log.targetName);
            SetLabel(row, "Shift", log.rankShift.ToString());
            row.transform.Find("Victory").gameObject.SetActive(log.victory);
            // log is declared per iteration, so each Replay button sends its own record's id.
            UIEventListener.Get(row.transform.Find("Replay").gameObject).onClick = go => Replay(log.GetID());
        }
    }

    void Replay(long id)
    {
        GameWorld.Msg_c2s_PlayVideo m = new GameWorld.Msg_c2s_PlayVideo();
        // The record's id is sent as the video id.
        m.vedioId = id;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_PlayVideo, m);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// Static, as UIPanelBattleVideo plays the video again from the battle scene through the same
    /// name. GameMap.video is set once the scene is loaded, as the map it replaces clears it.
    /// </summary>
    public static void PlayVideoAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_PlayVideoAck ack = msg.BodyToObject<GameWorld.Msg_s2c_PlayVideoAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        replay = ack;
        scene = ack.scene;
        video = ack.video;
        Close();
        // A replay loads the map named in the answer, not world.arena_static_map.
        Engine.Instance.LoadLevelAsync(ack.static_map, OnReplayLoaded);
    }

    static void OnReplayLoaded()
    {
        GameMap.video = replay;
        OnBattleLoaded();
    }

    void OnBtnSetGroup(GameObject go)
    {
        PopSetGroupPanel.Open(0);
    }

    /// <summary>
    /// The team saved from PopSetGroupPanel (W 49): the member's cards are synced before.
    /// </summary>
    public void SetGroupAck(Msg msg)
    {
        RefreshInfo();
    }

    void OnBtnBuy(GameObject go)
    {
        // The buy request carries an empty message; OnBuyjjccountAck reports the result.
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_BuyAreanFightNum, new GameWorld.Msg_c2s_BuyAreanFightNum());
        Engine.ShowWaitingUI();
    }

    public void OnBuyjjccountAck(Msg msg)
    {
        Engine.HideWaitingUI();
        ShowError(msg.BodyToObject<GameWorld.Msg_s2c_BuyAreanFightNumAck>().error);
    }

    void OnBtnResetCD(GameObject go)
    {
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_ResetJJC_CD, null);
        Engine.ShowWaitingUI();
    }

    /// <summary>
    /// The answer has no class of its own: it is read as the buying answer, an error or none.
    /// </summary>
    public void OnResetJJC_CDAck(Msg msg)
    {
        Engine.HideWaitingUI();
        ShowError(msg.BodyToObject<GameWorld.Msg_s2c_BuyAreanFightNumAck>().error);
    }

    void ShowError(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            UIDialog.Open(DataSet.GetErrorString(error));
        }
        // Counters are redrawn even after an error, from whatever data the player now holds.
        RefreshInfo();
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public static UIJJC Open()
    {
        // Only one arena panel exists at a time; a second Open returns it.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIJJC") as GameObject).GetComponent<UIJJC>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
