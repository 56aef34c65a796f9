/*
 * Runs a wave-based defense battle. The squad's cards become characters, enemy waves are read from
 * a defense config and summoned one after another, and the run ends when every wave is cleared or
 * the squad is wiped out. InitCreate builds a fresh battle from the shared MapInfo.Info record,
 * Start reconciles that record with the live actor list, and Update steps a small state machine
 * between summoning, fighting and game over. Judge counts living battlers by group, then queues
 * the next wave or posts a result and reports the reached wave to the server. SaveMap writes
 * progress, per-card hp/sp/rage/position and the serialized map back to MapInfo.Info, so a later
 * session can resume mid-run.
 */
using System.Collections.Generic;
using UnityEngine;
using Json = LitJson;
using System;

public class GameMapDefense : GameMapHand
{
    /// <summary>
    /// Group ids as stored in group.group_id; Judge treats every living battler whose group_id is
    /// not PLAYER_GROUP as an enemy.
    /// </summary>
    static int PLAYER_GROUP = 0;
    static int ENEMY_GROUP = 1;

    /// <summary>
    /// Payload sent to the server when the run ends or is left; passlevel is _groupIndex minus one
    /// at the moment of sending.
    /// </summary>
    public class Msg_c2s_BattleResult
    {
        public int passlevel;
    }

    public enum MsgType
    {
        eMT_c2s_BattleResult = 0,
    }

    /// <summary>
    /// Phases driven by Update; SummonEnemys only plays queued actions until a Summon action ends,
    /// which OnPlayActionEnd turns into Battle.
    /// </summary>
    enum UpdateStep
    {
        SummonEnemys =0,
        Battle,
        WaitPlayerSelection,
        GameOver,
    };

    UpdateStep step = UpdateStep.SummonEnemys;

    /// <summary>
    /// Enemies created for the next wave but not yet on the field; Summon and Start move them into
    /// aStar._actors, and they are saved by link id so a reload can still summon them.
    /// </summary>
    List<GameEnemy> enemys = new List<GameEnemy>();

    /// <summary>
    /// Id of the defense config; it keys MapInfo.Info, the start positions and the background
    /// sound.
    /// </summary>
    int defense;

    public GameMapDefense()
    {
        items = new List<int>();
    }

    public override battle.Group LocalPlayerGroup
    {
        get
        {
            // GetGroup takes the 1-based id, so this is the first group made, the player's (group_id
            // PLAYER_GROUP); the squad's characters are created in it, and Judge counts them by that
            // group_id.
            return GetGroup(ENEMY_GROUP);
        }
    }

    public override int GetClassType()
    {
        return ClassType.GameMapDefense;
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        foreach (var p in enemys)
        {
            ObjectManager.DestroyGameObject(p);
        }
        enemys.Clear();
    }

    /// <summary>
    /// Linear search over pending enemies; removing p inside the foreach works only because the
    /// method returns right after, before the enumerator moves again. Returns null when the id is
    /// not pending, for example when that enemy was already summoned.
    /// </summary>
    public override GameBattler Summon(long actorId)
    {
        foreach (var p in enemys)
        {
            if(p.GetID() == actorId)
            {
                p.OnSummon();
                aStar._actors.Add(p);
                enemys.Remove(p);
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Load and save must use the same keys; enemies are written as link ids so they resolve to the
    /// objects registered through OnAddFileObject.
    /// </summary>
    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        base.OnSerialize(load,owner,node);
        if (load)
        {
            defense = node.get("defense", defense);
            _groupIndex = node.get("group_index", _groupIndex);
            long[] eids = node.get("enemys", new long[0]);
            enemys = new List<GameEnemy>();
            for(int i=0;i < eids.Length;++i)
            {
                enemys.Add((GameEnemy)owner.ResolveLinkID(eids[i]));
            }
        }
        else
        {
            node.put("defense", defense);
            node.put("group_index", _groupIndex);
            long[] eids = new long[enemys.Count];
            for(int i=0;i < eids.Length;++i)
            {
                eids[i] = owner.SaveLinkID(enemys[i]);
            }
            node.put("enemys", eids);
        }
    }

	// Use this for initialization
    public override void Awake()
    {
        base.Awake();
	}

    /// <summary>
    /// Index of the current wave in DataSet.defLevelMap for this defense; Judge increments it and
    /// SaveMap copies it into MapInfo.Info.groupIndex.
    /// </summary>
    int _groupIndex = 0;

    /// <summary>
    /// Each '|'-separated entry is "icon,soldier,pickcard,rarity", so "3,10,1,2|4,12,0,1" creates
    /// two enemies. An entry with a non-number or fewer than four fields throws inside the try and
    /// is skipped before any enemy is created.
    /// </summary>
    void AddEnemyGroups(string enemyGroup)
    {
        string[] enemyGroupStrs = enemyGroup.Split('|');
        List<long> summons = new List<long>();
        for(int index = 0 ;index < enemyGroupStrs.Length;++index)
        {
            string[] enemyStrs = enemyGroupStrs[index].Split(',');
            try
            {
                int icon = int.Parse(enemyStrs[0]);
                int soldier = int.Parse(enemyStrs[1]);
                int pickcard = int.Parse(enemyStrs[2]);
                int rarity = int.Parse(enemyStrs[3]);


                GameEnemy e;
                e = (GameEnemy)ObjectManager.CreateGameObject(ClassType.GameEnemy);
                e.InitCreate(this, icon, soldier, pickcard,rarity);
                enemys.Add(e);
                e.BindAI();
                summons.Add(e.GetID());
            }
            catch (Exception)
            {
            }
        }

        // With no valid enemy the summon phase is skipped, since no Summon action would be queued
        // to end it.
        if (summons.Count > 0)
        {
            step = UpdateStep.SummonEnemys;
            ActionSummon(summons.ToArray());
        }
        else
        {
            step = UpdateStep.Battle;
        }
    }

    /// <summary>
    /// Registers pending enemies with the serializer so the link ids written in OnSerialize can be
    /// resolved on load.
    /// </summary>
    public override void OnAddFileObject(Serialize s)
    {
        base.OnAddFileObject(s);
        foreach(GameEnemy e in enemys)
        {
            s.AddObject(e);
        }
    }
    /// <summary>
    /// Set only by InitCreate; Start uses it to tell a battle built there from one where InitCreate
    /// was not called.
    /// </summary>
    bool init = false;
    /// <summary>
    /// A saved record for another defense is discarded, and the new record takes the first six ids
    /// of the local player's Group as the squad. After this block MapInfo.Info.defense always
    /// equals defense, so the two config lookups below read the same entry.
    /// </summary>
    public void InitCreate()
    {
        init = true;
        if(MapInfo.Info == null || MapInfo.Info.defense != defense)
        {
            MapInfo.Info = new MapInfo();
            MapInfo.Info.defense = defense;
            if (MapInfo.Info.cards == null)
            {
                MapInfo.Info.cards = new long[6];
                for (int i = 0; i < MapInfo.Info.cards.Length; i++)
                {
                    MapInfo.Info.cards[i] = GamePlayer.LocalPlayer.Group[i];
                }
            }
        }

        battle.Group player = CreateGroup(DataSet.text("client_gamemapdefence_0"), GameMap.DEFAULT_PLAYER_ICON, PLAYER_GROUP);
        battle.Group enemy = CreateGroup(DataSet.text("client_gamemapdefence_1"), GameMap.DEFAULT_ENEMY_ICON, ENEMY_GROUP);

        PlayCamp = player.id;

        config_defense defe = DataSet.GetDefense(MapInfo.Info.defense);


        _groupIndex = MapInfo.Info.groupIndex;

        // When the saved wave index is already past the last wave, nothing is spawned here and
        // Start posts the win.
        if (_groupIndex < DataSet.defLevelMap[defe.id].Count)
        {
            AddEnemyGroups(DataSet.defLevelMap[defe.id][_groupIndex].enemy);

            config_defense def = DataSet.GetDefense(defense);
            string[] startPlaces = def.playerStart.Split('|');

            // Cards that are not found are skipped, and a card whose saved hp is zero or less
            // stays dead for the rest of the run.
            for (int i = 0; i < MapInfo.Info.cards.Length; ++i)
            {
                GameCard card = ObjectManager.Find<GameCard>(MapInfo.Info.cards[i]);
                if (card != null)
                {
                    BattlerInfo _battler = null;
                    if (MapInfo.Info.BattlerMap.ContainsKey(card.GetID()))
                    {
                        _battler = MapInfo.Info.BattlerMap[card.GetID()];
                        if (_battler.hp <= 0)
                        {
                            continue;
                        }
                    }




                    var c = (GameCharactor)ObjectManager.CreateGameObject(ClassType.GameCharactor);
                    c.InitCreate(card, GetGroup(ENEMY_GROUP));
                    // playerStart holds one "x,y,d" entry per slot, joined by '|'; "3,5,2" puts
                    // slot i at x 3, y 5 with d 2. A bad entry is logged and leaves the defaults.
                    if (i < startPlaces.Length)
                    {
                        string[] xyds = startPlaces[i].Split(',');
                        try
                        {
                            c.x = int.Parse(xyds[0]);
                            c.y = int.Parse(xyds[1]);
                            c.d = int.Parse(xyds[2]);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(startPlaces[i] + " parse error " + e.Message);
                        }
                    }

                    // Saved state overrides the start place, so a resumed character keeps its last
                    // position and hp/sp/rage.
                    if(_battler != null)
                    {
                        c.hp = _battler.hp;
                        c.sp = _battler.sp;
                        c.rage = _battler.rage;
                        c.x = _battler.x;
                        c.y = _battler.y;
                        c.d = _battler.d;
                    }

                    c.map = this;
                    aStar.actors.Add(c);
                }

            }
        }
    }

	/// <summary>
	/// If every wave is already cleared, the win is posted at once and the battle goes straight to
	/// GameOver.
	/// </summary>
	public override void Start () 
    {
        base.Start();
        config_defense defe = DataSet.GetDefense(MapInfo.Info.defense);

        if (_groupIndex >= DataSet.defLevelMap[defe.id].Count)
        {
            battle.BattleResultAction br = new battle.BattleResultAction();
            br.winner = PLAYER_GROUP;
            actions.Add(br);
            step = UpdateStep.GameOver;
            return;
        }

        config_defense def = DataSet.GetDefense(defense);
        string[] startPlaces = def.playerStart.Split('|');

        // Every character on the field starts as a removal candidate. Those matched to a live
        // squad card are taken out of the list below, and the rest, dead or no longer in the
        // squad, are destroyed.
        List<GameCharactor> toRemove = new List<GameCharactor>();
        foreach (GameActor c2 in aStar._actors)
        {
            GameCharactor c = c2 as GameCharactor;
            if (c != null)
            {
                toRemove.Add(c);
            }
        }

        for (int i = 0; i < MapInfo.Info.cards.Length; ++i)
        {
            GameCard card = ObjectManager.Find<GameCard>(MapInfo.Info.cards[i]);
            if (card != null)
            {
                BattlerInfo _battler = null;
                if (MapInfo.Info.BattlerMap.ContainsKey(card.GetID()))
                {
                    _battler = MapInfo.Info.BattlerMap[card.GetID()];
                    if (_battler.hp <= 0)
                    {
                        continue;
                    }
                }

                GameCharactor c = null;
                foreach (GameActor c2 in aStar._actors)
                {
                    GameCharactor c3 = c2 as GameCharactor;
                    if (c3 != null && c3.card == card)
                    {
                        c = c3;
                        toRemove.Remove(c3);
                        break;
                    }
                }


                // A card with no character yet is built the same way as in InitCreate.
                if (c == null)
                {
                    c = (GameCharactor)ObjectManager.CreateGameObject(ClassType.GameCharactor);
                    c.InitCreate(card, GetGroup(ENEMY_GROUP));
                    if (i < startPlaces.Length)
                    {
                        string[] xyds = startPlaces[i].Split(',');
                        try
                        {
                            c.x = int.Parse(xyds[0]);
                            c.y = int.Parse(xyds[1]);
                            c.d = int.Parse(xyds[2]);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(startPlaces[i] + " parse error " + e.Message);
                        }
                    }

                    if (_battler != null)
                    {
                        c.hp = _battler.hp;
                        c.sp = _battler.sp;
                        c.rage = _battler.rage;
                        c.x = _battler.x;
                        c.y = _battler.y;
                        c.d = _battler.d;
                    }

                    c.map = this;
                    aStar.actors.Add(c);
                }
            }
        }

        foreach (GameCharactor c in toRemove)
        {
            aStar._actors.Remove(c);
            ObjectManager.DestroyGameObject(c);
        }

        // Enemies already on the field that are still alive get OnSummon again.
        foreach (GameActor c2 in aStar.actors)
        {
            GameEnemy e = c2 as GameEnemy;
            if(e != null && e.hp > 0)
            {
                e.OnSummon();
            }
        }
        // Without InitCreate, pending enemies are put on the field directly instead of through a
        // Summon action.
        if (!init)
        {
            foreach (GameActor c2 in enemys)
            {
                GameEnemy e = c2 as GameEnemy;
                if (e != null && e.hp > 0)
                {
                    aStar._actors.Add(e);
                    e.OnSummon();
                }
            }
            enemys.Clear();
        }
        
        

        // Both branches refresh the controller; IsAIControl is cleared first only when automatic
        // fighting is off.
        if(!DataSet.world.battle_vfight_auto)
        {
            GameMap.IsAIControl = false;
            UpdatePlayerController();
        }
        else
        {
            UpdatePlayerController();
        }
        AutoUseSkill();

        // Start always ends in Battle, replacing the SummonEnemys step that AddEnemyGroups may
        // have set.
        step = UpdateStep.Battle;
        target = SelectTarget();
	}
	
	/// <summary>
	/// Nothing runs while paused, as while Judge's next-wave dialog is open. WaitPlayerSelection is
	/// never set in this class, and GameOver saves the map on every frame.
	/// </summary>
	public override void Update () 
    {
        if (pause)
            return;

        switch (step)
        {
            case UpdateStep.SummonEnemys:
                UpdateActions();
                break;
            case UpdateStep.WaitPlayerSelection:
                break;
            case UpdateStep.Battle:
                base.Update();
                break;
            case UpdateStep.GameOver:
                UpdateActions();
                SaveMap();
                break;
            default:
                break;
        }
	}

    /// <summary>
    /// A dead enemy's items are added to items. A dead character's state is recorded, so its card
    /// is skipped on the next InitCreate or Start if that hp is zero or less.
    /// </summary>
    public override void OnBattlerDie(GameBattler attacker, GameBattler battler)
    {
        base.OnBattlerDie(attacker, battler);
        GameEnemy _enemy = battler as GameEnemy;
        if (_enemy != null)
        {
            items.AddRange(_enemy._items);
        }
        aStar._actors.Remove(battler);


        if (battler is GameCharactor)
        {
            LogCharactorInfo((GameCharactor)battler);
        }
    }

    /// <summary>
    /// Records are keyed by card id, so a later record replaces an earlier one; characters without
    /// a card are not recorded.
    /// </summary>
    void LogCharactorInfo(GameCharactor battler)
    {
        if (battler.card == null)
            return;
        BattlerInfo info = new BattlerInfo();
        info.id = battler.card.GetID();
        info.hp = battler.hp;
        info.sp = battler.sp;
        info.rage = battler.rage;
        info.x = battler.x;
        info.y = battler.y;
        info.d = battler.d;
        MapInfo.Info.BattlerMap[info.id] = info;
    }

    /// <summary>
    /// Ending a Summon action starts the fight, so target and automatic skills are chosen only once
    /// the new wave is on the field.
    /// </summary>
    protected override void OnPlayActionEnd(battle.Action ac)
    {
        base.OnPlayActionEnd(ac);
        if(ac.type == (int)battle.ActionType.Summon)
        {
            step = UpdateStep.Battle;
            target = SelectTarget();
            AutoUseSkill();
        }
    }

    void OnLoadMainLevelFinish()
    {
        UIVFighting.Open();
    }

    public override void OnReturnToMainScene()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadMainLevelFinish);
    }

    /// <summary>
    /// Any button unpauses. The one labelled with text 3 keeps the map paused, saves and reports
    /// through OnExitMap, and returns to the main scene. Buttons are told apart by their displayed
    /// label.
    /// </summary>
    void OnClickGoOn(string btnName)
    {
        pause = false;
        if (btnName == DataSet.text("client_gamemapdefence_3"))
        {
            pause = true;
            OnExitMap();
            OnReturnToMainScene();
        }
    }

    /// <summary>
    /// Latches a finished battle, so later calls return true without recounting or sending the
    /// result again.
    /// </summary>
    bool _battleEnd = false;

    public override bool Judge()
    {
        if(_battleEnd)
        {
            return true;
        }


        int player_num = 0;
        int enemy_num = 0;
        foreach(GameActor c in aStar._actors)
        {
            GameBattler b = c as GameBattler;
            if(b != null && b.hp > 0)
            {
                if(b.group.group_id == PLAYER_GROUP)
                {
                    player_num++;
                }
                else
                {
                    enemy_num++;
                }
            }
        }



        // Checked before the player count, so if both sides reach zero together the wave advances
        // or the player wins.
        if(enemy_num == 0)
        {

            config_defense def = DataSet.GetDefense(MapInfo.Info.defense);
            
            // With three waves, clearing wave 0 loads wave 1 and the dialog shows 2. Clearing wave
            // 2 makes _groupIndex 3, which ends the run with passlevel 2.
            ++_groupIndex;
            if(_groupIndex < DataSet.defLevelMap[def.id].Count)
            {
                AddEnemyGroups(DataSet.defLevelMap[def.id][_groupIndex].enemy);
                SaveMap();
                pause = true;
                UIDialog.counterstart = true;
                UIDialog.Open(
                    string.Format(DataSet.text("client_gamemapdefence_2"),(_groupIndex+1)),
                    new string[] { DataSet.text("client_gamemapdefence_3"), DataSet.text("client_gamemapdefence_4") }
                    
                    , OnClickGoOn);
                return false;
            }
            else
            {
                _battleEnd = true;
                battle.BattleResultAction br = new battle.BattleResultAction();
                br.winner = PLAYER_GROUP;
                actions.Add(br);

                Msg_c2s_BattleResult m = new Msg_c2s_BattleResult();
                m.passlevel = _groupIndex-1;
                Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_BattleResult, m);

                step = UpdateStep.GameOver;
                return true;
            }
         

        }

        // Squad wiped out, so the enemy wins; passlevel is the last fully cleared wave, or -1 if
        // the first was never cleared.
        if (player_num == 0)
        {
            _battleEnd = true;
            battle.BattleResultAction br = new battle.BattleResultAction();
            br.winner = ENEMY_GROUP;
            actions.Add(br);

            Msg_c2s_BattleResult m = new Msg_c2s_BattleResult();
            m.passlevel = _groupIndex - 1;
            Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_BattleResult, m);
            
            SaveMap();
            step = UpdateStep.GameOver;
            return true;
        }

        return false;

    }

    /// <summary>
    /// Progress and card states go into MapInfo.Info before the map is serialized, so the saved
    /// JSON and the record agree; then the whole record is written to file.
    /// </summary>
    void SaveMap()
    {
        MapInfo.Info.defense = defense;
        MapInfo.Info.groupIndex = _groupIndex;

        foreach (GameActor c2 in aStar.actors)
        {
            GameCharactor c = c2 as GameCharactor;
            if (c != null)
            {
                LogCharactorInfo(c);
            }
        }

        NetSerialize ns = new NetSerialize();

        ns.AddObject(this);

        MapInfo.Info.map = ns.toJSONString();
        Commom.Debug(MapInfo.Info.map);

        MapInfo.SaveToFile();
    }

    /// <summary>
    /// Leaving mid-run saves progress and reports the current wave index minus one as passlevel.
    /// </summary>
    public override void OnExitMap()
    {
        SaveMap();
        Msg_c2s_BattleResult m = new Msg_c2s_BattleResult();
        m.passlevel = _groupIndex - 1;
        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_BattleResult, m);
    }

    /// <summary>
    /// The background sound name comes from the defense config.
    /// </summary>
    public override string GetBGS()
    {
        return DataSet.GetDefense(defense).bgs;
        
    }
}
