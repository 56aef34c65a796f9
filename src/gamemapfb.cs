/*
 * Runs a level as a state machine. Pre-placed child enemies are summoned in two waves whose IDs
 * come from the level config, and scripts run on map load, on the second wave's start, and on a
 * win or a loss. Update walks through Start, Normal, Start2, Normal2, End and GameOver; Judge
 * moves Normal to Start2 when the first wave is cleared. A running script pauses the base battle
 * update. At the end a result action is queued, OnShowBattleResult sends a pass-level message with
 * stars and kills, and OnBattleResultAck shows the rewards. The level ID, enemy links and script
 * IDs are serialized.
 */
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public partial class GameMapFB : GameMapHand
{
	public static bool s_TestScript = false;
	private static int PLAYER_GROUP = 0;
	private static int ENEMY_GROUP = 1; 

	/// <summary>
	/// Script IDs for this level. An ID with no config entry is skipped, and a log error is written
	/// only for non-zero IDs.
	/// </summary>
	public int[] scripts;
	
	private List<Script> _scriptInterpreter;
	private Script			_currentScript;

	private int _levelId;

	private int _groupId;
	public List<GameEnemy> enemys;
	private int _deadCharactorCount;
	/// <summary>
	/// Kill counts, indexed by each card's position in the local player's group.
	/// </summary>
	private int[] kills;
	int Winner;
	private UpdateStep step;
	private enum UpdateStep
	{
		Start = 0,
		Normal = 1,
		Start2 = 2,
		Normal2 = 3,
		End = 4,
		GameOver = 5,
	}

	public override int GetClassType()
	{
		return ClassType.GameMapFB;
	}

	public config_level level
	{
		get
		{
			return DataSet.GetLevel(_levelId);
		}
	}

	void SummonEnemys()
	{
		config_level lv = DataSet.GetLevel(_levelId);
		string[] lst;
		// Group 0 reads enemyGroup1, and every other group ID reads enemyGroup2.
		if(_groupId == 0)
		{
			lst = lv.enemyGroup1.Split('|');
		}
		else
		{
			lst = lv.enemyGroup2.Split('|');
		}

		List<int> summonIDS = new List<int>();
		for(int i = 0; i < lst.Length; i++)
		{
			// Only the first comma field of each entry is parsed. Entries that fail to parse are
			// logged and skipped, so "101,3|x|102" yields two entries.
			string[] arr = lst[i].Split(',');
			try
			{
				int id = int.Parse(arr[0]);
				summonIDS.Add(id);
			}
			catch(System.Exception e)
			{
				Debug.Log(e.Message);
			}
		}
		
		List<long> ids = new List<long>();
		// The parsed values decide only how many enemies are summoned. The enemies are taken by
		// position from the front of enemys, and entries beyond the list's length are ignored.
		for(int ti = 0; ti < summonIDS.Count; ti++)
		{
			if(ti < enemys.Count)
			{
				ids.Add(enemys[ti].GetID());
			}
		}
		
		if(ids.Count > 0)
			ActionSummon(ids.ToArray());
	}

	public override battle.Group LocalPlayerGroup
	{
		get
		{
			return GetGroup(1);
		}
	}
	
	public override void Start()
	{
		base.Start();
		
		battle.Group group1 = CreateGroup(DataSet.text("client_gamemapfb_0"), DEFAULT_PARTY_ICON, PLAYER_GROUP); 
		PlayCamp = 1;
		
		step = UpdateStep.Start;
		_groupId = 0;
		SummonEnemys();
		
		_scriptInterpreter = new List<Script>();
		
		// Scripts load only while this level's score is 0 or the test flag is set. The score index
		// is _levelId - 1, so level IDs start at 1.
		if(GamePlayer.LocalPlayer.score[_levelId - 1] == 0 || s_TestScript)
		{
			for(int i = 0; i < scripts.Length; i++)
			{
				if(DataSet.GetScript(scripts[i]) != null)
				{
					_scriptInterpreter.Add(new Script(scripts[i]));
				}
				else
				{
					if(scripts[i] != 0)
						Debug.LogError("Not Script For ID " + scripts[i]);
				}
			}
		}
		
		foreach(GameEnemy gc in enemys)
		{
			gc.BindAI();
		}
		
		UpdatePlayerController();
		
		// The first unseen guide whose predecessor has been seen is shown. Guide 8 is skipped on
		// every level except 3, and it is shown directly when flag index 6 is set and score[2] is
		// 0.
		for(int i = 0; i < DataSet.world.id_guide_battle_scene.Length; ++i)
		{
			int id = DataSet.world.id_guide_battle_scene[i];
			if(id == 8 && GamePlayer.LocalPlayer.guides[6] && GamePlayer.LocalPlayer.score[2] == 0)
			{
				UIPanelGuide.Open().ShowGuide(id);
				break;
			}
			else if(!GamePlayer.LocalPlayer.guides[id-1])
			{
				if(id > 1)
				{
					if(!GamePlayer.LocalPlayer.guides[id-2])
						break;
				}
				if(id == 8 && _levelId != 3)
				{
					continue;
				}
				UIPanelGuide.Open().ShowGuide(id);
				break;
			}
		}
		
		kills = new int[GamePlayer.LocalPlayer.Group.Length];
	}

	class ChangeTunAction2 : battle.ChangeTunAction
	{
		public override void Apply()
		{
			GameMap gGameMap = GameMap.Instance;
			// The turn counter grows only when the turn leaves the camp whose group id is 2.
			if(gGameMap.GetGroup(gGameMap.PlayCamp).id == 2)
			{
				gGameMap.Tuns += 1;
			}

			// A copy is iterated, so changes to the actor list inside the loop do not break the
			// enumeration.
			var actors = new List<GameActor>();
			actors.AddRange(gGameMap.aStar.actors);
			foreach(GameActor x in actors)
			{
				GameBattler battler = x as GameBattler;
				if(battler != null)
				{
					// Battlers in the incoming group start their new turn, and every other battler
					// has its action-ended flag cleared.
					if(next_tun_group_id == battler.group.id)
					{
						battler.OnNewTun();
					}
					else
					{
						battler._actionEnd = false;
					}
				}
			}

			gGameMap.PlayCamp = next_tun_group_id;
		}
	};
	
	public override void ActionChangeTun(int next_camp_id)
	{
		ChangeTunAction2 action = new ChangeTunAction2();
		action.next_tun_group_id = next_camp_id;
		actions.Add(action);
	}

	void OnStartScript()
	{
	}
	
	void OnEndScript()
	{
		UpdatePlayerController();
	}
	
	Script TriggerScript(config_script.ConditionType condition)
	{
		// While a script is running, that script is returned, so no second script can start.
		if(_currentScript != null)
		{
			return _currentScript;
		}
		
		foreach(Script s in _scriptInterpreter)
		{
			if(s.Trigger(condition))
			{
				OnStartScript();
				return s;
			}
		}
		return null;
	}
	
	public override string GetBGS()
	{
		config_level lv = DataSet.GetLevel(_levelId);
		return lv.bgs;
	}
	
	public void RefreshEnemys()
	{
		enemys.Clear();
		GameEnemy[] ens = GetComponentsInChildren<GameEnemy>();
		enemys.AddRange(ens);
	}
	
	public override GameBattler Summon(long id)
	{
		foreach(GameEnemy gc in enemys)
		{
			// A summoned enemy moves from the waiting list into the actor list. An unknown id
			// returns null.
			if(gc.GetID() == id)
			{
				gc.OnSummon();
				aStar._actors.Add(gc);
				enemys.Remove(gc);
				return gc;
			}
		}
		return null;
	}
	
	public bool IsPlayingScript()
	{
		return _currentScript != null;
	}
	
	// Update is called once per frame
	public override void Update() 
	{
		switch(step)
		{
		case UpdateStep.Start:
		case UpdateStep.Start2:
			UpdateActions();
			
			// The map waits until queued actions, such as a summon, have finished before it
			// targets the camera and triggers the start script.
			if(actions.Count == 0)
			{
				CameraControl.Instance.targetActor = SelectTarget();
				if(step == UpdateStep.Start)
				{
					_currentScript = TriggerScript(config_script.ConditionType.MapLoad);
					step = UpdateStep.Normal;
					AutoUseSkill();
				}
				else
				{
					_currentScript = TriggerScript(config_script.ConditionType.SecondStart);
					step = UpdateStep.Normal2;

				}
			}
			break;
		case UpdateStep.Normal:
		case UpdateStep.Normal2:
			if(_currentScript != null)
			{
				if(_currentScript.Update())
				{
					_currentScript = null;
					OnEndScript();
				}

				// The battle result action is held back until the script ends, while other queued
				// actions keep playing.
				if(actions.Count > 0 && actions[0].type != (int)battle.ActionType.ActionBattleResult)
				{
					UpdateActions();
				}

				return;
			}
				
			base.Update();
			// Once Judge has set _gameOver, the win or lose script is triggered and the end step
			// is entered.
			if(_gameOver)
			{
				_currentScript = TriggerScript(Winner == PLAYER_GROUP ? config_script.ConditionType.Win : config_script.ConditionType.Lost);

				step = UpdateStep.End;
			}
			break;
		case UpdateStep.End:
			UpdateActions();

			if(_currentScript != null)
			{
				if(_currentScript.Update())
				{
					_currentScript = null;
					OnEndScript();
				}

				return;
			}

			// The result is queued once, after any end script. It is also kept so
			// CheckBattleResultAfterRelogin can send it again.
			last_action = new battle.BattleResultAction();
			last_action.winner   = Winner;
			actions.Add(last_action);
			step = UpdateStep.GameOver;
			break;
		case UpdateStep.GameOver:
			UpdateActions();

			break;
		}
	}
	
	int FindCharactorGroupIndex(GameCard c)
	{
		if(c == null)
			return -1;
			
		for(int i = 0; i < GamePlayer.LocalPlayer.Group.Length; ++i)
		{
			if(GamePlayer.LocalPlayer.Group[i] == c.GetID())
				return i;
		}
		return -1;
	}

	void InitDropItems(GameEnemy enemy)
	{
		for(int i = 0; i < enemy._items.Length; ++i)
		{
			// The scatter radius equals the item count, for example three items land within 3
			// units of the enemy.
			Vector2 xzPos = UnityEngine.Random.insideUnitCircle * enemy._items.Length;
			Vector3 pos = enemy.transform.position + new Vector3(xzPos.x, 0.0f, xzPos.y);
			pos = Wrap(pos);
			pos.y = GetHeight(pos);
			DropBox.Create().Init(enemy._items[i], pos);
		}
	}
	
	public override void OnBattlerDie(GameBattler attacker, GameBattler battler)
	{
		GameEnemy enemy = battler as GameEnemy;
		if(enemy != null)
		{
			items.AddRange(enemy._items);
			InitDropItems(enemy);
		}
		
		if(battler.group == LocalPlayerGroup)
		{
			_deadCharactorCount++;
		}
		
		GameCharactor gc = attacker as GameCharactor;
		if(gc != null)
		{
			int idx = FindCharactorGroupIndex(gc.card);
			if(idx != -1)
				kills[idx]++;
		}
		
		base.OnBattlerDie(attacker, battler);
	}
	
	public override void OnDestroy()
	{
		foreach(GameActor a in aStar._actors)
		{
			Object.Destroy(a);
		}
		GameMap.Instance = null;
		base.OnDestroy();
	}
	
	public override void OnAddFileObject(Serialize s)
	{
		foreach(GameEnemy e in enemys)
		{
			s.AddObject(e);
		}
	}
	
	public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
	{
		base.OnSerialize(load, owner, node);
		if(load)
		{
			_levelId = node.get("level", _levelId);

			long[] es;
			es = node.get("enemys", new long[0]);
			enemys = new List<GameEnemy>();
			for(int i = 0; i < es.Length; ++i)
			{
				enemys.Add(owner.ResolveLinkID(es[i]) as GameEnemy);
			}
			
			scripts = node.get("scripts", new int[0]);
		}
		else
		{
			node.put("level", _levelId);

			long[] es = new long[enemys.Count];
			for(int i = 0; i < es.Length; ++i)
				es[i] = owner.SaveLinkID(enemys[i]);
			node.put("enemys", es);
			
			node.put("scripts", scripts);
			
		}
	}
	
	public override bool Judge()
	{
		if(_gameOver)
		{
			return true;
		}

		// Reaching 30 turns counts as a loss.
		if(Tuns >= 30)
		{
			_gameOver = true;
			Winner    = ENEMY_GROUP;
			return _gameOver;
		}
		
		int playerCount = 0;
		int enemyCount = 0;

		foreach(GameActor x in aStar._actors)
		{
			GameBattler battler = x as GameBattler;
			if(battler != null && battler.hp > 0) 
			{
				// Only living battlers are counted. Group 0 is the player, and any other group
				// counts as enemy.
				if(battler.group.group_id == PLAYER_GROUP)
					playerCount++;
				else
					enemyCount++;
			}
		}

		if(playerCount == 0)
		{
			Winner    = ENEMY_GROUP;
			_gameOver = true;
		}
		else if(enemyCount == 0)
		{
			// Clearing the first wave in Normal summons the second group. If nothing was queued,
			// the player wins at once.
			if(step == UpdateStep.Normal)
			{
				step = UpdateStep.Start2;
				_groupId += 1;
				SummonEnemys();
				
				if(actions.Count > 0)
				{
					return false;
				}
			}

			Winner = PLAYER_GROUP;

			_gameOver = true;
		}

		return _gameOver;
	}

	battle.BattleResultAction last_action = null;
	bool get_result = false;
	public void CheckBattleResultAfterRelogin()
	{
		if(last_action != null && !get_result)
		{
			OnShowBattleResult(last_action);
		}
	}

	public override void OnShowBattleResult(battle.BattleResultAction action)
	{
		GamePlayer.Msg_c2s_PassLevel msg_PassLevel = new GamePlayer.Msg_c2s_PassLevel();
		msg_PassLevel.level_id = _levelId;
		// Level 1 is always reported as passed while its score is still 0.
		if(_levelId == 1 && GamePlayer.LocalPlayer.score[_levelId - 1] == 0)
		{
			msg_PassLevel.result = true;
		}
		else
		{
			msg_PassLevel.result = PLAYER_GROUP == action.winner;
		}

		// Stars are clamped to 1 to 3, e.g. 0 deaths give 3, 1 death gives 2, and 2 or more give
		// 1.
		msg_PassLevel.star = System.Math.Min(3, System.Math.Max(1, 3 - _deadCharactorCount));
		msg_PassLevel.kills = kills;
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassLevel, msg_PassLevel);
		Engine.ShowWaitingUI();
	}

	public void OnBattleResultAck(Msg msg)
	{
		// This flag stops CheckBattleResultAfterRelogin from resending the result.
		get_result = true;
		Engine.HideWaitingUI();

		GamePlayer.Msg_s2c_PassLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_PassLevelAck>();
		if(!string.IsNullOrEmpty(ack.error))
		{
			UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
			return;
		}
		
		if(UIPanelBattleSuccess.Instance != null)
		{
			UIPanelBattleSuccess.Instance.InitReward(ack.star, ack.gold, ack.player_exp, ack.items, ack.cards, ack.exp);			
		}
	}
	
	public override void OnExitMap()
	{
		// Leaving level 1 before its first pass reports a one-star pass. Any other exit reports a
		// failure.
		if(_levelId == 1 && GamePlayer.LocalPlayer.score[_levelId - 1] == 0)
		{
			GamePlayer.Msg_c2s_PassLevel msg_PassLevel = new GamePlayer.Msg_c2s_PassLevel();
			msg_PassLevel.level_id = _levelId;
			msg_PassLevel.result = true;
			msg_PassLevel.star = 1;
			msg_PassLevel.kills = kills;
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassLevel, msg_PassLevel);
			return;
		}
		
		GamePlayer.Msg_c2s_PassLevel msg_PassLevel2 = new GamePlayer.Msg_c2s_PassLevel();
		msg_PassLevel2.level_id = _levelId;
		msg_PassLevel2.result = false;
		Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassLevel, msg_PassLevel2);
	}

	void OnLoadFinish()
	{
		List<int> mapIds = new List<int>();
		mapIds.AddRange(DataSet.world.client_guildes_level);
		// Levels in client_guildes_level return to the main table. Others reopen the fighting UI
		// at this level's chapter and difficulty.
		if(mapIds.Contains(_levelId))
		{
			MainTable.Open();
		}
		else
		{
			config_level lv = DataSet.GetLevel(_levelId);
			UIFighting.OpenFromFB(lv.chapter, lv.difficulty, lv.id);
		}
	}

	public override void OnReturnToMainScene()
	{
		Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
	}
}
