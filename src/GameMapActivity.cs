/*
 * Runs an activity-level battle in which waiting enemies enter the map by summons, and the client
 * reports the outcome to the server. OnSerialize restores the activity id and the list of enemies
 * not yet summoned. Start reads the level's enemy groups, summons the first ones and sets up
 * control. Summon moves an enemy from that list into aStar._actors. Judge ends the fight on turn
 * count or an empty side and queues a BattleResultAction; OnShowBattleResult sends it with the
 * per-slot kill counts, and OnBattleResult takes the server's ack and fills the reward panel.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;
using static Document;

public class GameMapActivity : GameMapHand
{
	/// <summary>
	/// Has no initializer, so it is 0; Judge compares each battler's group_id with it, and the
	/// result message counts a pass when the winner equals it.
	/// </summary>
	private static int PLAYER_GROUP;
	private static int ENEMY_GROUP = 1;
    /// <summary>
    /// Counts deaths of local-group battlers in OnBattlerDie.
    /// </summary>
    private int _deadCharactorCount;
    private int _activityId;
    /// <summary>
    /// Enemies still waiting to be summoned; each summon takes its enemy out of this list, so a
    /// save stores only the ones still waiting.
    /// </summary>
    private List<GameEnemy> enemys;
    /// <summary>
    /// Kills per slot of the local player's Group, indexed through FindCharactorGroupIndex and sent
    /// whole with the result.
    /// </summary>
    private int[] kills = new int[6];
    /// <summary>
    /// The last result queued by Judge, kept so CheckBattleResultAfterRelogin can send it again.
    /// </summary>
    private battle.BattleResultAction last_action;
    /// <summary>
    /// Set once the server's ack arrives in OnBattleResult.
    /// </summary>
    private bool get_result;

	public override int GetClassType() { return ClassType.GameMapActivity; }
	public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
	{
        base.OnSerialize(load, owner, node);

		if ( load )
		{
            _activityId = node.get("level", _activityId);
            // Enemies are saved as link ids and turned back into objects through owner, in the
            // same order they were saved.
            long[] ids = node.get("enemys", new long[0]);
            enemys = new List<GameEnemy>();
            for (int i = 0; i < ids.Length; i++)
            {
                enemys.Add((GameEnemy)owner.ResolveLinkID(ids[i]));
            }
		}
		else
		{
            node.put("level", _activityId);
            long[] ids = new long[enemys.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = owner.SaveLinkID(enemys[i]);
            }
            node.put("enemys", ids);
		}
	}

    public void Summon(int enemyId)
    {
        // Takes the first waiting enemy whose monster equals enemyId. Removing it inside the
        // foreach works only because the loop breaks straight after; another pass over the changed
        // list would throw.
        foreach (GameEnemy enemy in enemys)
        {
            if (enemy.monster == enemyId)
            {
                enemy.OnSummon();
                aStar._actors.Add(enemy);
                enemys.Remove(enemy);
                PlayFx("fx_teleport", enemy.x, enemy.y);
                break;
            }
        }
    }

	public override battle.Group LocalPlayerGroup { get { return groups[0]; } }

    public override GameBattler Summon(long id)
    {
        // Same as Summon(int) but matched by object id, returning null when no waiting enemy
        // matches; the return right after Remove keeps the loop from running on the changed list.
        foreach (GameEnemy enemy in enemys)
        {
            if (enemy.GetID() == id)
            {
                enemy.OnSummon();
                aStar._actors.Add(enemy);
                enemys.Remove(enemy);
                return enemy;
            }
        }
        return null;
    }

    public override void Start()
    {
        base.Start();
        config_activity_level level = DataSet.GetActivityLevel(_activityId);
        // enemyGroup holds '|'-separated groups whose first comma field is an enemy id; a group
        // whose first field does not parse is logged and skipped. For "5,1|7,2", enemies becomes
        // [5, 7].
        string[] parts = level.enemyGroup.Split('|');
        List<int> enemies = new List<int>();
        for (int i = 0; i < parts.Length; i++)
        {
            string[] es = parts[i].Split(',');
            int e;
            try
            {
                e = int.Parse(es[0]);
                enemies.Add(e);
            }
            catch (System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }

        List<long> eids = new List<long>();
        // One waiting enemy is summoned per parsed group, in list order, capped by how many are
        // waiting: two groups and four waiting enemies summon the first two.
        for (int i = 0; i < enemies.Count; i++)
        {
            if (i < enemys.Count)
            {
                eids.Add(enemys[i].GetID());
            }
        }

        // The waiting enemies get their AI now, as GameMapFB's do: a summon only places them.
        foreach (GameEnemy enemy in enemys)
        {
            enemy.BindAI();
        }
        if (eids.Count > 0)
            ActionSummon(eids.ToArray());

        // Both branches update the player controller; only the manual setting clears IsAIControl
        // first.
        if(!DataSet.world.battle_activity_auto)
        {
            GameMap.IsAIControl = false;
            UpdatePlayerController();
        }
        else
            UpdatePlayerController();

        AutoUseSkill();
    }

    protected override void OnPlayActionEnd(battle.Action ac)
    {
        base.OnPlayActionEnd( ac );

        if (ac.type == (int)ActionType.Summon)
        {
            // A summon changes who is on the map, so the controlled target is picked again.
            target = SelectTarget();
        }
    }

	public override void Update()
	{
		base.Update();
	}

	public override bool Judge()
	{
		if ( _gameOver ) { return true; }

		bool playerLose = false;
		bool playerWin = false;

        // At 30 turns or more, the fight ends with group 1 named as winner; otherwise living
        // battlers (hp > 0) are counted per side.
        if (Tuns>=30)
        {
            _gameOver = true;
            playerWin = true;
        }
        else
        {
            int playerCount = 0;
            int monsterCount = 0;
            foreach (GameActor actor in aStar._actors)
            {
                GameBattler battler = actor as GameBattler;
                if (battler != null && battler.hp > 0)
                {
                    if (battler.group.group_id == PLAYER_GROUP)
                        ++playerCount;
                    else
                        ++monsterCount;
                }
            }

            // An empty side ends the game: with no group-0 battler left, the result names group 1;
            // with no other battler left, it names group 0.
            if (playerCount == 0 || monsterCount == 0) _gameOver = true;

            if (playerCount == 0)
            {
                playerWin = true;
            }
            else
            {
                if (monsterCount == 0)
                {
                    playerLose = true;
                }
            }
        }

        if (playerWin)
        {
            // Queuing the result in actions lets it play like any other action, and _gameOver
            // makes later calls return true at once.
            last_action = new BattleResultAction();
            last_action.winner = ENEMY_GROUP;
            actions.Add(last_action);

            return true;
        }

        if (playerLose)
        {
            last_action = new BattleResultAction();
            last_action.winner = PLAYER_GROUP;
            actions.Add(last_action);

            return true;
        }

		return false;
	}

    public override void OnExitMap()
    {
        // Leaving the map reports a failed pass for the local player.
        GamePlayer.Msg_c2s_PassActivityLevel msg = new GamePlayer.Msg_c2s_PassActivityLevel();
        msg.result = false;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassActivityLevel, msg);
    }

    public override string GetBGS() { return DataSet.GetActivityLevel(_activityId).bgs; }

    public void CheckBattleResultAfterRelogin()
    {
        // Sends the stored result again if one was queued but no ack has come back, as happens
        // after a reconnect.
        if (last_action != null)
        {
            if (!get_result) OnShowBattleResult(last_action);
        }
    }
    /// <summary>
    /// Returns the slot of c's card id in the local player's Group, or -1 for a null card or one
    /// not in the group.
    /// </summary>
    private int FindCharactorGroupIndex(GameCard c)
    {
        if (c == null)
            return -1;

        for (int i = 0; i < GamePlayer.LocalPlayer.Group.Length; i++)
        {
            if (GamePlayer.LocalPlayer.Group[i] == c.GetID())
                return i;
        }

        return -1;
    }

    void InitDropItems(GameEnemy enemy)
    {
        for (int i = 0; i < enemy._items.Length; i++)
        {

            // Each item lands at a random point within a radius equal to the item count, so three
            // items spread up to 3 units around the enemy; Wrap and GetHeight then put it back on
            // the map surface.
            Vector2 offset = Random.insideUnitCircle * enemy._items.Length;

            Vector3 pos = enemy.transform.position + new Vector3(offset.x, 0, offset.y);
            pos = Wrap(pos);
            pos.y = GetHeight(pos);

            DropBox.Create().Init(enemy._items[i], pos);
        }
    }

    public override void OnBattlerDie(GameBattler attacker, GameBattler battler)
    {
        GameEnemy e = battler as GameEnemy; // 掉落物品
        if (e != null)
        {
            // The drops are added to items and spawned as boxes before the base handler runs.
            items.AddRange(e._items);
            InitDropItems(e);
        }

        if (battler.group == this.LocalPlayerGroup)
            ++_deadCharactorCount;

        GameCharactor charactor = attacker as GameCharactor;
        if (charactor != null)
        {
            // A kill counts only for a character whose card sits in the local player's Group.
            int id = FindCharactorGroupIndex(charactor.card);
            if (id != -1)
            {
                kills[id]++;
            }
        }

        base.OnBattlerDie(attacker, battler);
    }

    public override void OnShowBattleResult(battle.BattleResultAction action)
    {
        GamePlayer.Msg_c2s_PassActivityLevel msg = new GamePlayer.Msg_c2s_PassActivityLevel();
        // The pass counts as a success when the winner is PLAYER_GROUP; the waiting UI stays up
        // until OnBattleResult hides it.
        msg.result = action.winner == PLAYER_GROUP;
        msg.activity_level_id = _activityId;
        msg.kills = kills;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassActivityLevel, msg);

        Engine.ShowWaitingUI();
    }

    public void OnBattleResult(Msg msg)
    {
        get_result = true;
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_PassActivityLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_PassActivityLevelAck>();
        // Rewards show only if the success panel exists and the ack lists items; the panel gets
        // the exp and items from the ack, plus the card ids of every character still on the map.
        if( UIPanelBattleSuccess.Instance != null && ack.items != null )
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

            UIPanelBattleSuccess.Instance.InitReward( 3, 0, ack.exp, ack.items, charactors.ToArray(), 0 );
        }
    }

    private void OnLoadFinish()
    {
        // Once the main scene is loaded, the carbon UI opens with its stored need_toshow value.
        UICarbon.Open( UICarbon.need_toshow);
    }
    public override void OnReturnToMainScene()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
    }
}
