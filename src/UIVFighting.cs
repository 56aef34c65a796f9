using UnityEngine;

/// <summary>
/// Wave defense of the difficulty batl: the six-robot team (MapInfo.Info.cards, set in
/// PopVFightingSetGroup6), the waves passed, entering the battle (W 36, then the map document's
/// GameMapDefense is built by InitCreate in the defense scene), the rank popup and the wave
/// rewards (P 40).
/// </summary>
public class UIVFighting : MonoBehaviour {
    /// <summary>
    /// The defense difficulty, from 1; set before Open.
    /// </summary>
    public static int batl;
    public TeamGroup6 teamgroup6;

    public UIImageButton btnSetGroup;
    public UIImageButton btnFight;
    public UIImageButton btnRank;
    public UIImageButton btnReward;
    public UIImageButton btnBack;
    public UILabel labelWave;
    public PopVRankPanel rankPanel;
    public PopVFightRewardPanel rewardPanel;

    /// <summary>
    /// The scene of the defense battle; the server's answer names none.
    /// </summary>
    const string DEFENSE_SCENE = "Defense";

    static byte[] mapData;

    public static UIVFighting Instance;

    /// <summary>
    /// A team is kept for the defense it was set for; another defense starts from the player's
    /// group, as GameMapDefense.InitCreate does.
    /// </summary>
    void Start()
    {
        if (MapInfo.Info == null || MapInfo.Info.defense != batl)
        {
            MapInfo.Info = new MapInfo();
            MapInfo.Info.defense = batl;
            for (int i = 0; i < MapInfo.Info.cards.Length; i++)
            {
                MapInfo.Info.cards[i] = GamePlayer.LocalPlayer.Group[i];
            }
        }
        teamgroup6.GroupInfo(MapInfo.Info.cards, null);
        labelWave.text = string.Format("{0}/{1}", MapInfo.Info.groupIndex, DataSet.defLevelMap[batl].Count);
        rankPanel.gameObject.SetActive(false);
        rewardPanel.gameObject.SetActive(false);

        UIEventListener.Get(btnSetGroup.gameObject).onClick = OnSetGroup;
        UIEventListener.Get(btnFight.gameObject).onClick = OnFight;
        UIEventListener.Get(btnRank.gameObject).onClick = OnRank;
        UIEventListener.Get(btnReward.gameObject).onClick = OnReward;
        UIEventListener.Get(btnBack.gameObject).onClick = OnBack;
    }

    void OnSetGroup(GameObject go)
    {
        string[] names = new string[6];
        for (int i = 0; i < names.Length; i++)
        {
            GameCard card = ObjectManager.Find<GameCard>(MapInfo.Info.cards[i]);
            names[i] = card != null ? card.GetName() : string.Empty;
        }
        PopVFightingSetGroup6.Open(MapInfo.Info.cards, names);
    }

    /// <summary>
    /// A robot fallen in the defense (hp 0 in MapInfo) does not fight again (GameMapDefense leaves
    /// it out), so a team with no other robot is refused as an empty one.
    /// </summary>
    void OnFight(GameObject go)
    {
        if (!System.Array.Exists(MapInfo.Info.cards, id => id != 0 && !(MapInfo.Info.BattlerMap.ContainsKey(id) && MapInfo.Info.BattlerMap[id].hp <= 0)))
        {
            UIDialog.Open(DataSet.GetErrorString("error_group_empty"));
            return;
        }
        GameWorld.Msg_c2s_EnterDefense m = new GameWorld.Msg_c2s_EnterDefense();
        m.defenseId = batl;
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (int)GameWorld.MsgType.eMT_c2s_EnterDefense, m);
        Engine.ShowWaitingUI();
    }

    public void OnEnterDefenseAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameWorld.Msg_s2c_EnterDefenseAck ack = msg.BodyToObject<GameWorld.Msg_s2c_EnterDefenseAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        mapData = ack.map;
        Close();
        Engine.Instance.LoadLevelAsync(DEFENSE_SCENE, OnLoadSceneFinish);
    }

    static void OnLoadSceneFinish()
    {
        NetSerialize ns = new NetSerialize();
        ns.fromJSONString(Util.bytesToString(mapData));
        mapData = null;
        GameMapDefense map = GameMap.Instance as GameMapDefense;
        map.InitCreate();
        map.CacheAllBattleSkillResource();
    }

    void OnRank(GameObject go)
    {
        rankPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Asks for the first wave passed whose reward is not taken yet.
    /// </summary>
    void OnReward(GameObject go)
    {
        bool[] got = GamePlayer.LocalPlayer.def_battle_reward;
        int n = 1;
        while (n < MapInfo.Info.groupIndex && n <= got.Length && got[n - 1])
        {
            n++;
        }
        GamePlayer.Msg_c2s_DefGetReward m = new GamePlayer.Msg_c2s_DefGetReward();
        m.enemyGroupNumber = n;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_GetDefReward, m);
        Engine.ShowWaitingUI();
    }

    public void OnGetDefRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_DefGetRewardAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_DefGetRewardAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
            return;
        }
        rewardPanel.gameObject.SetActive(true);
        string icon = ack.items.Length > 0 ? DataSet.GetItem(ack.items[0]).icon : string.Empty;
        rewardPanel.RewardInfo(icon, ack.items.Length, ack.gold, ack.def_money);
    }

    void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public static UIVFighting Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIVFighting") as GameObject).GetComponent<UIVFighting>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
