/*
 * Drives the game client through player-versus-player flows against a running server, with a
 * second account played through a Peer that sends raw requests and waits for replies. Each test
 * opens a function for the local role, then mixes UI clicks and engine frames with peer messages,
 * and checks both client state and the server's records in game.accounts. Idle, Tap and Fight play
 * a battle turn by turn: Idle steps frames until input is possible, and Fight walks a robot toward
 * the nearest enemy and strikes, handing the other side's turns to a callback. Tests change server
 * records only inside lock (game.accounts).
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Player against player: the ranked arena against another account on the same server, the
/// real-time arena's matching and battle, and wave defense.
/// </summary>
[Collection("EngineLoop")]
public class PvpTests : ClientTest
{
    /// <summary>
    /// A role past the first level whose function is open (as at the level that opens it), on the
    /// main screen.
    /// </summary>
    MainTable Opened(string account, string name, GamePlayer.Functions function)
    {
        // Sets the flag in the account's open_states array, indexed by the enum value, before the
        // role passes the first level, so the function is already open on the main screen.
        return PastFirstLevel(account, name, sp => sp.Player.Get<bool[]>("open_states")[(int)function] = true);
    }

    /// <summary>
    /// Wins the first level n times over, as its battle reports: the card gains exp.
    /// </summary>
    static void PassFirstLevel(Peer peer, int times)
    {
        // Each round is an enter-then-pass pair. The enter goes to object 1 and the pass to the
        // peer's player id, and an empty result or error string means success. With times 5 this
        // makes ten requests.
        for (int i = 0; i < times; i++)
        {
            GameWorld.Msg_c2s_EnterLevel enter = new GameWorld.Msg_c2s_EnterLevel();
            enter.levelId = 1;
            enter.group = peer.Team;
            Assert.Equal(string.Empty, peer.Ask<GameWorld.Msg_s2c_EnterLevelAck>(1, (int)GameWorld.MsgType.eMT_c2s_EnterLevel, enter).result);
            GamePlayer.Msg_c2s_PassLevel pass = new GamePlayer.Msg_c2s_PassLevel();
            pass.level_id = 1;
            pass.result = true;
            pass.star = 3;
            // result true with three stars is a win, and the assertion stops the loop at the first
            // refused pass.
            Assert.Equal(string.Empty, peer.Ask<GamePlayer.Msg_s2c_PassLevelAck>(peer.player.Player.id, (int)GamePlayer.MsgType.eMT_c2s_PassLevel, pass).error);
        }
    }

    /// <summary>
    /// Builds a ranked battle request where op is the target player's id and group is the card ids
    /// the attacker fights with.
    /// </summary>
    static GameWorld.Msg_c2s_Battle Battle(long op, long[] group)
    {
        GameWorld.Msg_c2s_Battle m = new GameWorld.Msg_c2s_Battle();
        m.op = op;
        m.group = group;
        return m;
    }

    static bool Active(MonoBehaviour panel)
    {
        // A panel never created counts as closed, and activeSelf reads only the object's own flag,
        // not its parents'.
        return panel != null && panel.gameObject.activeSelf;
    }

    [Fact]
    public void RankedFightSwapsRanksAndTheRecordReplays()
    {
        MainTable main = Opened("ann", "Ann", GamePlayer.Functions.Arena);
        // Taken after Opened, so this is the logged-in role's id, which the peer then attacks.
        long ann = GamePlayer.LocalPlayer.GetID();
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            // Bob's robot gains a level; he attacks Ann, ranked above him, and takes her rank.
            PassFirstLevel(bob, 5);
            // The request has no body. Rank 2 puts the peer below the local role, so its win can
            // take a rank.
            GameWorld.Msg_s2c_GetArenaAck info = bob.Ask<GameWorld.Msg_s2c_GetArenaAck>(1, (int)GameWorld.MsgType.eMT_c2s_GetArenaInfo, null);
            Assert.Equal(2, info.arenaMember.rank);
            GameWorld.Msg_s2c_BattleAck won = bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, (int)GameWorld.MsgType.eMT_c2s_ArenaBattle, Battle(ann, bob.Team));
            Assert.Equal(string.Empty, won.result);
            // The log reaches the client by push, so the arena screen is opened only after it has
            // come.
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.logs.Count == 1);

            // btns[2] opens the ranked arena. The label must show the new rank 2, and the single
            // opponent listed is the peer, whose rank 1 is also read from the server record
            // through its ArenaMember link.
            Click(main.btns[2]);
            UIJJC jjc = Wait(() => UIJJC.Instance);
            RunUntil(() => jjc.labelRank.text == "2" && jjc.opponentGrid.transform.childCount == 1);
            Transform row = jjc.opponentGrid.transform.GetChild(0);
            Assert.Equal("Bob", row.Find("Name").GetComponent<UILabel>().text);
            Assert.Equal(1, game.accounts["bob"].Get(game.accounts["bob"].Player.Link("ArenaMember")).Int("rank"));

            // Ann's weaker robot loses: the video plays to the failed panel, the ranks stay.
            Click(row.Find("Fight"));
            // Up to 600 frames for the map to load; the two actors are one robot per side.
            RunUntil(() => GameMap.Instance is GameMapArena, 600);
            GameMap map = GameMap.Instance;
            Assert.Equal(2, map.aStar.actors.Count);
            // The battle is played out to the failed panel within 3000 frames. The rank is
            // unchanged, today's count is 1, and the medal count is read at items[id - 1], since
            // items is indexed by item id minus one.
            RunUntil(() => Active(UIPanelBattleFailed.Instance), 3000);
            Assert.False(Active(UIPanelBattleSuccess.Instance));
            Assert.Equal(2, GamePlayer.LocalPlayer.ArenaMember.rank);
            Assert.Equal(1, GamePlayer.LocalPlayer.ArenaMember.arenaBattleCountToday);
            Assert.Equal(2, GamePlayer.LocalPlayer.Package.items[GamePlayer.ITEM_MEDAL_ID - 1]);
            EngineLoop.Step();
            // Tapping the failed panel's background leads back to the arena screen, which is
            // waited for again.
            Click(UIPanelBattleFailed.Instance.spriteBG);
            jjc = Wait(() => UIJJC.Instance);

            // The records: Ann's fight, then Bob's, replayed to the video panel.
            Click(jjc.btnRecord);
            // Both fights are listed; child 1 is the peer's attack, whose Shift label reads 1.
            RunUntil(() => jjc.recordGrid.transform.childCount == 2);
            Transform record = jjc.recordGrid.transform.GetChild(1);
            Assert.Equal("Bob", record.Find("Attacker").GetComponent<UILabel>().text);
            Assert.Equal("1", record.Find("Shift").GetComponent<UILabel>().text);
            // The videos also hold a state added and a type unknown, which no player plays, a
            // skill with no config, and a last strike countered by a skill with no effect: the
            // replay plays past them to its end, and the level shows again.
            lock (game.accounts)
            {
                // Each log id in the local role's ArenaMember is fetched and its video JSON is
                // parsed, edited and written back, all while the lock keeps the server off these
                // records.
                ServerPlayer sp = game.accounts["ann"];
                foreach (long id in sp.Get(sp.Player.Link("ArenaMember")).Get<long[]>("logs"))
                {
                    Dictionary<string, object> video = (Dictionary<string, object>)fastJSON.JSON.Parse(sp.Get(id).Get<string>("video"));
                    List<object> actions = (List<object>)video["actions"];
                    // The second-last action is used as the last strike. Its attack is copied
                    // shallowly into a new dictionary so the counter can get skill 11 and an empty
                    // damage list without changing the attack itself.
                    Dictionary<string, object> strike = (Dictionary<string, object>)actions[actions.Count - 2];
                    Dictionary<string, object> counter = new Dictionary<string, object>((Dictionary<string, object>)strike["attack"]);
                    counter["skillId"] = 11;
                    counter["damages"] = new List<object>();
                    strike["counterattack"] = counter;
                    // InsertRange at 0 puts three actions, in this order, before all the others:
                    // an added state 1 on the striker, an action of type 99, and a type 0 action
                    // whose attack uses skill 99. The replay meets them first.
                    actions.InsertRange(0, new object[]
                    {
                        new Dictionary<string, object> { { "type", (int)battle.ActionType.AddState }, { "target", strike["user"] }, { "stateId", 1 } },
                        new Dictionary<string, object> { { "type", 99 } },
                        new Dictionary<string, object> { { "type", 0 }, { "user", strike["user"] }, { "attack", new Dictionary<string, object> { { "skillId", 99 }, { "user", strike["user"] } } } },
                    });
                    // Written back into the same field; the replay loads the stored video, so this
                    // must happen before Replay is clicked.
                    sp.Get(id)["video"] = fastJSON.JSON.ToJSON(video);
                }
            }
            Click(record.Find("Replay"));
            // Once the video panel shows, one more frame passes. Then the level object is active
            // again, the panel names attacker and target, and the failed panel has not come up.
            RunUntil(() => Active(UIPanelBattleVideo.Instance), 3000);
            EngineLoop.Step();
            Assert.True(Level.Instance.gameObject.activeSelf);
            Assert.Equal("Bob", UIPanelBattleVideo.Instance.labelAttackerName.text);
            Assert.Equal("Ann", UIPanelBattleVideo.Instance.labelTargetName.text);
            Assert.False(Active(UIPanelBattleFailed.Instance));

            // Played again, then back to the arena.
            Click(UIPanelBattleVideo.Instance.btnPlayAgain);
            // Play again goes through the same wait. Exit returns to the arena screen and clears
            // GameMap.IsPlayVideo.
            RunUntil(() => Active(UIPanelBattleVideo.Instance), 3000);
            EngineLoop.Step();
            Assert.Equal("Bob", UIPanelBattleVideo.Instance.labelAttackerName.text);
            Click(UIPanelBattleVideo.Instance.btnExit);
            Wait(() => UIJJC.Instance);
            Assert.False(GameMap.IsPlayVideo);
        }
    }

    /// <summary>
    /// Runs the frames until the player may act, a dialog asks, or the battle has ended; unlike
    /// the campaign's, also through the waiting screen and the other player's turn.
    /// </summary>
    new static void Idle()
    {
        // && binds tighter than ||, so this stops when the battle is over, when a dialog is up, or
        // when the waiting screen is hidden and either the scene is not busy or the other side's
        // turn is idle. The limit is 2000 frames. The new modifier hides the base Idle, so Tap and
        // Fight here call this one.
        RunUntil(() => Over() || UIDialog.Instance != null || !UIWaiting.Instance.gameObject.activeSelf && (!BattleScene.Busy || OthersTurn()), 2000);
    }

    /// <summary>
    /// In the real-time arena, the other player's turn with nothing left to play.
    /// </summary>
    static bool OthersTurn()
    {
        GameMapArena2 map = GameMap.Instance as GameMapArena2;
        // Only a GameMapArena2 can count. It must be playing a camp other than the local group's
        // id, with no action playing and none queued; any other map gives false.
        return map != null && map.PlayCamp != map.LocalPlayerGroup.id && !map.IsPlayAction() && map.actions.Count == 0;
    }

    new static void Tap(int x, int y)
    {
        // Turns the grid cell into a screen point, runs three frames so the tap is handled, then
        // lets Idle wait for what follows.
        Input.Tap(BattleScene.ScreenPoint(x, y));
        EngineLoop.Run(3);
        Idle();
    }

    /// <summary>
    /// On each of the player's turns each robot walks next to the nearest enemy and strikes it; a
    /// wave cleared asks whether to go on, and the player goes on.
    /// </summary>
    static void Fight(GameMapHand map, Action othersTurn = null)
    {
        // At most 60 passes, each handling one situation and then continuing; afterwards RunUntil
        // gives the battle up to 2000 more frames to end.
        for (int turn = 0; turn < 60 && !Over(); turn++)
        {
            Idle();
            if (OthersTurn())
            {
                // The callback plays the other side's move, then frames run until the turn comes
                // back or the battle ends.
                othersTurn();
                RunUntil(() => !OthersTurn() || Over());
                continue;
            }
            if (UIDialog.Instance != null)
            {
                // Presses the dialog's second button by calling its click handler directly, then
                // gives it three frames.
                GameObject goOn = UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject;
                UIEventListener.Get(goOn).onClick(goOn);
                EngineLoop.Run(3);
                continue;
            }
            List<GameBattler> robots = Battlers(map, true);
            List<GameBattler> enemys = Battlers(map, false);
            // Nothing to act on, or not the local camp's turn, so three frames pass and the loop
            // looks again.
            if (Over() || robots.Count == 0 || enemys.Count == 0 || map.PlayCamp != map.LocalPlayerGroup.id)
            {
                EngineLoop.Run(3);
                continue;
            }
            // The robot the map holds as target keeps acting if it belongs to the local side;
            // otherwise the first robot acts.
            GameBattler robot = map.target != null && robots.Contains(map.target) ? map.target : robots[0];
            // Sorts the enemies by grid distance from that robot, so enemys[0] is the nearest.
            enemys.Sort((a, b) => battle.BattleAStar.Distance(robot, a).CompareTo(battle.BattleAStar.Distance(robot, b)));
            GameBattler enemy = enemys[0];
            if (battle.BattleAStar.Distance(robot, enemy) > 1)
            {
                // Towards the cell beside the enemy, as far as the robot walks in a turn.
                int x = enemy.x + (robot.x < enemy.x ? -1 : robot.x > enemy.x ? 1 : 0);
                // The goal cell is one step from the enemy toward the robot, along x unless both
                // share a column. Each axis is clamped to the robot's movement, x first. Example:
                // robot (0,0), enemy (5,2), movement 4 gives goal (4,2), dx 4, and no steps left
                // for dy, so the tap is at (4,0).
                int y = x == enemy.x ? enemy.y + (robot.y < enemy.y ? -1 : 1) : enemy.y;
                int steps = robot.movement();
                int dx = Math.Max(-steps, Math.Min(steps, x - robot.x));
                int dy = Math.Max(-(steps - Math.Abs(dx)), Math.Min(steps - Math.Abs(dx), y - robot.y));
                Tap(robot.x + dx, robot.y + dy);
            }
            // Distance is checked again after the move. If the robot is still not adjacent, it
            // ends its action instead of striking.
            if (battle.BattleAStar.Distance(robot, enemy) > 1)
            {
                // The skill list's wait ends every unit's action here; in the real-time arena
                // the robot's own wait (the action menu's) goes to the server.
                if (map is GameMapArena2)
                    map.OnWait();
                else
                    Click(UIPanelSkillList.Instance.btnWait);
                EngineLoop.Run(3);
                Idle();
                continue;
            }
            // Adjacent, so tapping the enemy's cell strikes it.
            Tap(enemy.x, enemy.y);
        }
        RunUntil(Over, 2000);
    }

    [Fact]
    public void DefenseWavesArePlayedToTheirReward()
    {
        // btns[5] opens the difficulty choice, where this role may pick only the first difficulty.
        // The local team's first card becomes the defense's first card.
        MainTable main = Opened("dan", "Dan", GamePlayer.Functions.VFight);
        Click(main.btns[5]);
        PopVFightChoiceDifficultyPanel choice = Wait(() => PopVFightChoiceDifficultyPanel.Instance);
        Assert.False(choice.dif[1].isEnabled);
        Click(choice.dif[0]);
        UIVFighting vf = Wait(() => UIVFighting.Instance);
        Assert.Equal("0/2", vf.labelWave.text);
        Assert.Equal(GamePlayer.LocalPlayer.Group[0], MapInfo.Info.cards[0]);

        // No wave passed yet: no reward.
        Click(vf.btnReward);
        // Claiming before any wave is passed is refused with error_def_not_pass, and the dialog is
        // dismissed before going on.
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_def_not_pass"), UIDialog.Instance.labelText.text);
        Click(UIDialog.Instance);
        RunUntil(() => UIDialog.Instance == null);

        Click(vf.btnFight);
        GameMapDefense map = null;
        // Waits for the defense map and the skill list. def_id_today then reads 1, the difficulty
        // entered.
        RunUntil(() => (map = GameMap.Instance as GameMapDefense) != null && Active(UIPanelSkillList.Instance), 600);
        Assert.Equal(1, GamePlayer.LocalPlayer.def_id_today);
        Fight(map);
        Assert.True(Active(UIPanelBattleSuccess.Instance));
        // The server's def_pass reaches 1, as the client's success panel alone does not prove.
        RunUntil(() => game.accounts["dan"].Player.Int("def_pass") == 1);

        // The first claim shows 100 gold and 10 vcoin, raises the gold item by 100, and sets
        // def_battle_reward[0].
        EngineLoop.Run(40);
        Click(UIPanelBattleSuccess.Instance.btnReturn.transform);
        vf = Wait(() => UIVFighting.Instance);
        Assert.Equal("2/2", vf.labelWave.text);
        int gold = GamePlayer.LocalPlayer.Package.items[GamePlayer.ITEM_GOLD_ID - 1];
        Click(vf.btnReward);
        RunUntil(() => Active(vf.rewardPanel));
        Assert.Equal("X100", vf.rewardPanel.goldnum.text);
        Assert.Equal("X10", vf.rewardPanel.vcoinnum.text);
        Assert.Equal(gold + 100, GamePlayer.LocalPlayer.Package.items[GamePlayer.ITEM_GOLD_ID - 1]);
        Assert.True(GamePlayer.LocalPlayer.def_battle_reward[0]);

        // Then the second wave's reward, once.
        Click(vf.rewardPanel.confirmbtn);
        // The second claim shows 150 gold and one item. A third is refused with
        // error_def_reward_got.
        Click(vf.btnReward);
        RunUntil(() => Active(vf.rewardPanel));
        Assert.Equal("X150", vf.rewardPanel.goldnum.text);
        Assert.Equal("X1", vf.rewardPanel.itemnum.text);
        Click(vf.btnReward);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_def_reward_got"), UIDialog.Instance.labelText.text);
    }

    [Fact]
    public void DefenseLostIsNotEnteredAgainWithItsFallenTeam()
    {
        // Level 2 lets the second difficulty be picked, where the team loses.
        MainTable main = PastFirstLevel("dan", "Dan", sp =>
        {
            sp.Player.Get<bool[]>("open_states")[(int)GamePlayer.Functions.VFight] = true;
            sp.Player["level"] = 2;
        });
        Click(main.btns[5]);
        Click(Wait(() => PopVFightChoiceDifficultyPanel.Instance).dif[1]);
        Click(Wait(() => UIVFighting.Instance).btnFight);
        GameMapDefense map = null;
        RunUntil(() => (map = GameMap.Instance as GameMapDefense) != null && Active(UIPanelSkillList.Instance), 600);
        Fight(map);
        Assert.True(Active(UIPanelBattleFailed.Instance));
        // One frame passes before tapping the failed panel's background to leave it.
        EngineLoop.Step();
        Click(UIPanelBattleFailed.Instance.spriteBG);

        // The team's only robot has fallen: the defense is not entered again.
        Click(Wait(() => UIVFighting.Instance).btnFight);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.GetErrorString("error_group_empty"), UIDialog.Instance.labelText.text);
        // The server has still seen one EnterDefense, so the second attempt was refused on the
        // client.
        Assert.Equal(1, Received(GameWorld.MsgType.eMT_c2s_EnterDefense));
    }

    [Fact]
    public void RealTimeArenaMatchesTwoPlayersWhoPlayTheirBattle()
    {
        MainTable main = Opened("ann", "Ann", GamePlayer.Functions.RealTimeArena);
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            // The peer's arena member object; all real-time matching messages are addressed to it.
            long member = bob.Id(ClassType.ClassType_GameArenaMember);
            Click(main.btns[9]);
            UIPanelGroup panel = Wait(() => UIPanelGroup.Instance);
            Click(panel.btnSearch.transform);
            // ArenaMember.start is true while the local role is searching.
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.start);

            // Bob searches too: both are told of the other.
            Assert.Equal(string.Empty, bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, (int)GameArenaMember.MsgType.eMT_c2s_Start, new GameArenaMember.Msg_c2s_Start()).error);
            // The peer's start makes the match: the peer is told of the local role, and the client
            // sets ready and shows the ui_match_fight dialog.
            Assert.Equal("Ann", bob.Wait(member, (int)GameArenaMember.MsgType.eMT_s2c_NotifyReady).BodyToObject<GameArenaMember.Msg_s2c_NotifyReady>().target.name);
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.ready);
            Assert.Equal(DataSet.text("ui_match_fight"), UIDialog.Instance.labelText.text);

            Click(panel.btnReadyStart);
            // Both sides ready up; the peer's ReadyAck must carry a scene name.
            bob.Send(member, (int)GameArenaMember.MsgType.eMT_c2s_Ready, null);
            string scene = bob.Wait(member, (int)GameArenaMember.MsgType.eMT_s2c_ReadyAck).BodyToObject<GameArenaMember.Msg_s2c_ReadyAck>().scene;
            Assert.False(string.IsNullOrEmpty(scene));
            GameMapArena2 map = null;
            RunUntil(() => (map = GameMap.Instance as GameMapArena2) != null && Active(UIPanelSkillList.Instance), 600);
            Assert.Equal("Ann", map.LocalPlayerGroup.name);
            // The peer's battler id and the map id are kept for the wait messages the peer sends
            // on its turns.
            GameBattler bobs = Battlers(map, false)[0];
            long bobsId = bobs.GetID();
            long mapId = map.GetID();

            // Bob only waits on his turns; Ann's robot strikes his down.
            Fight(map, () =>
            {
                // A Wait sent as ActionEnd for the peer's battler passes its turn without acting.
                GameMapArena2.Msg_c2s_Wait wait = new GameMapArena2.Msg_c2s_Wait();
                wait.battler = bobsId;
                bob.Send(mapId, (int)GameMapArena2.MsgType.eMT_c2s_ActionEnd, wait);
            });
            Assert.True(Active(UIPanelBattleSuccess.Instance));
            Assert.Equal(0, bobs.hp);
            // The win shows on the client as one win and one log.
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.winCount == 1 && GamePlayer.LocalPlayer.ArenaMember.logs.Count == 1);
            string end;
            do
            {
                // The peer reads its Action messages until one holds a winner; winner 0 is matched
                // in the raw JSON text.
                end = bob.Wait(mapId, (int)GameMapArena2.MsgType.eMT_s2c_Action).BodyToObject<GameMapArena2.Msg_s2c_Action>().data;
            }
            while (!end.Contains("\"winner\""));
            Assert.Contains("\"winner\":0", end);

            // Its record has no video: the replay is refused, and the ranked arena's screen stays.
            EngineLoop.Run(40);
            Click(UIPanelBattleSuccess.Instance.btnReturn.transform);
            Click(Wait(() => MainTable.Instance).btns[2]);
            UIJJC jjc = Wait(() => UIJJC.Instance);
            Click(jjc.btnRecord);
            RunUntil(() => jjc.recordGrid.transform.childCount == 1);
            Click(jjc.recordGrid.transform.GetChild(0).Find("Replay"));
            RunUntil(() => UIDialog.Instance != null);
            Assert.Equal(DataSet.GetErrorString("error_video_not_exist"), UIDialog.Instance.labelText.text);
            // The refusal leaves the same arena screen instance in place.
            Assert.Same(jjc, UIJJC.Instance);
        }
    }

    [Fact]
    public void RankedFightsAreLimitedByTeamCooldownAndCount()
    {
        MainTable main = Opened("ann", "Ann", GamePlayer.Functions.Arena);
        long ann = GamePlayer.LocalPlayer.GetID();
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            int fight = (int)GameWorld.MsgType.eMT_c2s_ArenaBattle;
            // The request is refused when the team holds only an empty slot, and when the target
            // is the attacker's own id.
            Assert.Equal("error_group_empty", bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, new long[] { 0 })).result);
            Assert.Equal("error_arena_no_target", bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(bob.player.Player.id, bob.Team)).result);
            int diamonds = bob.player.Item(GamePlayer.ITEM_DIAMOND_ID);
            // Each win is followed, except the last, by a cooldown refusal and a paid reset. After
            // five wins no count is left, and a bought fight still meets the cooldown until one
            // more reset.
            for (int i = 0; i < 5; i++)
            {
                Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, bob.Team)).result);
                if (i < 4)
                {
                    Assert.Equal("error_arena_cd", bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, bob.Team)).result);
                    Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_BuyAreanFightNumAck>(1, (int)GameWorld.MsgType.eMT_c2s_ResetJJC_CD, null).error);
                }
            }
            Assert.Equal("error_arena_no_count", bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, bob.Team)).result);
            Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_BuyAreanFightNumAck>(1, (int)GameWorld.MsgType.eMT_c2s_BuyAreanFightNum, new GameWorld.Msg_c2s_BuyAreanFightNum()).error);
            Assert.Equal("error_arena_cd", bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, bob.Team)).result);
            Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_BuyAreanFightNumAck>(1, (int)GameWorld.MsgType.eMT_c2s_ResetJJC_CD, null).error);
            Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_BattleAck>(1, fight, Battle(ann, bob.Team)).result);
            // Five resets at 20 diamonds and one purchase at 50 make 150 diamonds spent.
            Assert.Equal(diamonds - 5 * 20 - 50, bob.player.Item(GamePlayer.ITEM_DIAMOND_ID));

            // Ann's screen: six fights against her in her records, no cooldown of hers to end.
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.logs.Count == 6);
            Click(main.btns[2]);
            UIJJC jjc = Wait(() => UIJJC.Instance);
            Click(jjc.btnResetCD);
            RunUntil(() => UIDialog.Instance != null);
            Assert.Equal(DataSet.GetErrorString("error_arena_no_cd"), UIDialog.Instance.labelText.text);
        }
    }

    [Fact]
    public void RealTimeSearchCancelledOrLeftByThePartner()
    {
        MainTable main = Opened("ann", "Ann", GamePlayer.Functions.RealTimeArena);
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            long member = bob.Id(ClassType.ClassType_GameArenaMember);
            int start = (int)GameArenaMember.MsgType.eMT_c2s_Start;
            Click(main.btns[9]);
            UIPanelGroup panel = Wait(() => UIPanelGroup.Instance);
            Click(panel.btnSearch.transform);
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.start);
            // Leaving shows ui_leave_match_success and clears start.
            Click(panel.btnLeave.transform);
            RunUntil(() => UIDialog.Instance != null);
            Assert.Equal(DataSet.text("ui_leave_match_success"), UIDialog.Instance.labelText.text);
            Assert.False(GamePlayer.LocalPlayer.ArenaMember.start);

            // Ann no longer searches: Bob waits alone, then is matched when she searches again.
            Assert.Equal(string.Empty, bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, start, new GameArenaMember.Msg_c2s_Start()).error);
            Assert.Equal("error_arena_in_match", bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, start, new GameArenaMember.Msg_c2s_Start()).error);
            // The dialog is dismissed and the local role searches again, which matches it with the
            // waiting peer.
            Click(UIDialog.Instance);
            Click(panel.btnSearch.transform);
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.ready);
            bob.Wait(member, (int)GameArenaMember.MsgType.eMT_s2c_NotifyReady);

            // Bob leaves before the battle: Ann is searching again.
            Assert.Equal(string.Empty, bob.Ask<GameArenaMember.Msg_s2c_LeaveAck>(member, (int)GameArenaMember.MsgType.eMT_c2s_Leave, null).error);
            RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.start && !GamePlayer.LocalPlayer.ArenaMember.ready);
            Assert.Equal(DataSet.text("ui_in_match"), UIDialog.Instance.labelText.text);
            Assert.Equal("error_arena_not_matched", bob.Ask<GameArenaMember.Msg_s2c_ReadyAck>(member, (int)GameArenaMember.MsgType.eMT_c2s_Ready, null).error);

            // A player with no robot in the team cannot search.
            lock (game.accounts)
            {
                // Six zero ids leave the peer's team empty, so its start is refused with
                // error_group_empty.
                bob.player.Player["groups"] = new long[6];
            }
            Assert.Equal("error_group_empty", bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, start, new GameArenaMember.Msg_c2s_Start()).error);
        }
    }

    [Fact]
    public void RealTimeBattleEndsWhenAPlayersConnectionCloses()
    {
        MainTable main = Opened("ann", "Ann", GamePlayer.Functions.RealTimeArena);
        // Not in a using block, since this connection is disposed mid-battle and replaced.
        Peer bob = new Peer(game, "bob", "Bob");
        long member = bob.Id(ClassType.ClassType_GameArenaMember);
        int start = (int)GameArenaMember.MsgType.eMT_c2s_Start;
        // The peer searches first, so the local search matches at once.
        Assert.Equal(string.Empty, bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, start, new GameArenaMember.Msg_c2s_Start()).error);
        Click(main.btns[9]);
        UIPanelGroup panel = Wait(() => UIPanelGroup.Instance);
        Click(panel.btnSearch.transform);
        RunUntil(() => GamePlayer.LocalPlayer.ArenaMember.ready);
        Click(panel.btnReadyStart);
        bob.Send(member, (int)GameArenaMember.MsgType.eMT_c2s_Ready, null);
        bob.Wait(member, (int)GameArenaMember.MsgType.eMT_s2c_ReadyAck);
        // Waits until it is the peer's turn, so the connection closes while the battle waits on
        // it.
        RunUntil(OthersTurn, 600);

        // Bob's connection closes mid-battle: Ann wins, as if he had left the map.
        bob.Dispose();
        // The local role wins within 2000 frames of the connection closing.
        RunUntil(() => Active(UIPanelBattleSuccess.Instance), 2000);
        // The host takes the player's next tap: the result panel's return.
        Assert.False(BattleScene.Busy);

        // Both search again and are matched.
        using (bob = new Peer(game, "bob", "Bob"))
        {
            // member is the id read on the first connection, used again for the same account.
            Assert.Equal(string.Empty, bob.Ask<GameArenaMember.Msg_s2c_StartAck>(member, start, new GameArenaMember.Msg_c2s_Start()).error);
            // The local role searches again by sending Start directly instead of through the
            // panel.
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.ArenaMember.GetID(), start, new GameArenaMember.Msg_c2s_Start());
            Assert.Equal("Ann", bob.Wait(member, (int)GameArenaMember.MsgType.eMT_s2c_NotifyReady).BodyToObject<GameArenaMember.Msg_s2c_NotifyReady>().target.name);
        }
    }

    [Fact]
    public void DefenseTeamTakesARobotLentInTheUnion()
    {
        MainTable main = Opened("dan", "Dan", GamePlayer.Functions.VFight);
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            // Bob's union, which Dan joins; Bob lends his robot.
            GameWorld.Msg_c2s_CreateUnion create = new GameWorld.Msg_c2s_CreateUnion();
            create.name = "Steel";
            create.icon = string.Empty;
            create.declaration = string.Empty;
            // The peer creates a union, and its id is then read with Id(ClassType.GameUnion).
            Assert.Equal(string.Empty, bob.Ask<GameWorld.Msg_s2c_CreateUnionAck>(1, (int)GameWorld.MsgType.eMT_c2s_CreateUnion, create).error);
            long union = bob.Id(ClassType.GameUnion);
            GameWorld.Msg_c2s_JoinUnion join = new GameWorld.Msg_c2s_JoinUnion();
            join.unionId = union;
            Client.Instance.SendMessage(1, (int)GameWorld.MsgType.eMT_c2s_JoinUnion, join);
            // Waits until the server has the join request before the peer accepts it.
            RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_JoinUnion) == 1);
            GameUnion.Msg_c2s_AcceptPlayer accept = new GameUnion.Msg_c2s_AcceptPlayer();
            accept.playerId = GamePlayer.LocalPlayer.GetID();
            accept.accept = true;
            Assert.Equal(string.Empty, bob.Ask<GameUnion.Msg_s2c_AcceptPlayerAck>(union, (int)GameUnion.MsgType.eMT_c2s_AcceptPlayer, accept).error);
            GameUnion.Msg_c2s_SendMercenary lend = new GameUnion.Msg_c2s_SendMercenary();
            lend.cardId = bob.Team[0];
            // The peer lends the first card of its team, which later shows among the defense
            // robots.
            Assert.Equal(string.Empty, bob.Ask<GameUnion.Msg_s2c_SendMercenaryAck>(union, (int)GameUnion.MsgType.eMT_c2s_SendMercenary, lend).error);
            RunUntil(() => GameUnion.Instance != null);

            // A second tap opens the difficulties anew, and they stay.
            Click(main.btns[5]);
            Wait(() => PopVFightChoiceDifficultyPanel.Instance);
            // The second tap lands while the choice panel is open; one frame later it is waited
            // for and a difficulty is picked.
            Click(main.btns[5]);
            EngineLoop.Step();
            Click(Wait(() => PopVFightChoiceDifficultyPanel.Instance).dif[0]);
            UIVFighting vf = Wait(() => UIVFighting.Instance);
            PopVFightingSetGroup6 team;
            // The union's tab before its members have come (the server held): slot 6 takes the
            // pick, none listed yet.
            lock (game.accounts)
            {
                // While the lock is held the server cannot serve the union members, so the tab
                // shows slot index 5 open and no union robots.
                Click(vf.btnSetGroup);
                team = Wait(() => PopVFightingSetGroup6.Instance);
                Click(team.frirt);
                Assert.True(team.robotset[5].isEnabled);
                Assert.Empty(team.unionrobotObj);
            }
            // Once the members arrive the tab is opened again. The one robot listed is picked by
            // sending OnClick to it, which fills rtid[5], and confirm copies it into cards[5].
            RunUntil(() => team.members != null);
            Click(team.frirt);
            Assert.Single(team.unionrobotObj);
            ((CallUnionrobot)team.unionrobotObj[0]).gameObject.SendMessage("OnClick");
            Assert.Equal(bob.Team[0], team.rtid[5]);
            Click(team.confirm);
            Assert.Equal(bob.Team[0], MapInfo.Info.cards[5]);
            // The team opens again with the lent robot in its slot, and closes.
            EngineLoop.Step();
            Click(vf.btnSetGroup);
            team = Wait(() => PopVFightingSetGroup6.Instance);
            // Slot index 5 is now closed because it is taken, and the list holds every card the
            // role owns.
            Assert.False(team.robotset[5].isEnabled);
            Assert.Equal(GamePlayer.LocalPlayer.Package.cards.Count, team.robotObj.Count);
            Click(team.btnback);
            EngineLoop.Step();
            Assert.Null(PopVFightingSetGroup6.Instance);

            Click(vf.btnFight);
            GameMapDefense map = null;
            RunUntil(() => (map = GameMap.Instance as GameMapDefense) != null && Active(UIPanelSkillList.Instance), 600);
            // Two robots on the local side: the role's own and the lent one.
            List<GameBattler> robots = Battlers(map, true);
            Assert.Equal(2, robots.Count);
            Assert.Contains(robots, r => ((GameCharactor)r).card.GetID() == bob.Team[0]);
        }
    }
}
