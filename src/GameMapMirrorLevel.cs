using UnityEngine;

/// <summary>
/// Map of a super-mirror level: the local squad against a mirrored team. The battle ends when
/// only one side has living battlers; the result goes to the server as GamePlayer message 75 and
/// the reward comes back through OnGetRewardAck.
/// </summary>
public class GameMapMirrorLevel : GameMapHand
{
    public override int GetClassType()
    {
        return ClassType.GameMapMirrorLevel;
    }

    public override void Start()
    {
        base.Start();
        UpdatePlayerController();
        AutoUseSkill();
        // The first battler of the side to play is picked, as GameMapDefense does.
        target = SelectTarget();
    }

    public override bool Judge()
    {
        if (_gameOver)
        {
            return true;
        }
        battle.Group winner = null;
        foreach (GameActor a in aStar._actors)
        {
            GameBattler b = a as GameBattler;
            if (b != null && b.hp > 0)
            {
                if (winner != null && winner.group_id != b.group.group_id)
                {
                    return false;
                }
                winner = b.group;
            }
        }
        _gameOver = true;
        battle.BattleResultAction result = new battle.BattleResultAction();
        result.winner = winner != null ? winner.group_id : -1;
        actions.Add(result);
        return true;
    }

    public override void OnShowBattleResult(battle.BattleResultAction action)
    {
        GamePlayer.Msg_c2s_PassMirrorLevel msg = new GamePlayer.Msg_c2s_PassMirrorLevel();
        msg.win = action.winner == LocalPlayerGroup.group_id;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassMirrorLevel, msg);
        Engine.ShowWaitingUI();
    }

    public void OnGetRewardAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_PassMirrorLevelAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_PassMirrorLevelAck>();
        if (!string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
            return;
        }
        if (UIPanelBattleSuccess.Instance != null)
        {
            UIPanelBattleSuccess.Instance.InitReward(3, 0, 0, ack.items, null, 0);
        }
    }

    public override void OnExitMap()
    {
        GamePlayer.Msg_c2s_PassMirrorLevel msg = new GamePlayer.Msg_c2s_PassMirrorLevel();
        msg.win = false;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_PassMirrorLevel, msg);
    }

    void OnLoadFinish()
    {
        UISuperMirrorPanel.Open();
    }

    public override void OnReturnToMainScene()
    {
        Engine.Instance.LoadLevelAsync("Main", OnLoadFinish);
    }
}
