using UnityEngine;

namespace battle
{
    /// <summary>
    /// Shows the victory or defeat panel and lets the map report the result. On a GameMapHand the
    /// local group wins when its group_id is the winner; on other maps winner 0 is a victory.
    /// </summary>
    public class PlayAction_BattleResult : PlayAction
    {
        public PlayAction_BattleResult(GameMap mgr, BattleResultAction ac)
            : base(mgr, ac)
        {
        }

        public override void Start()
        {
            base.Start();
            BattleResultAction result = (BattleResultAction)_action;
            GameMapHand map = _manager as GameMapHand;
            bool victory = map != null ? map.LocalPlayerGroup.group_id == result.winner : result.winner == 0;
            if (UIPanelBattleResult.Instance != null)
            {
                UIPanelBattleResult.Show(result);
            }
            if (victory && UIPanelBattleSuccess.Instance != null)
            {
                UIPanelBattleSuccess.Show(result);
            }
            if (!victory && UIPanelBattleFailed.Instance != null)
            {
                UIPanelBattleFailed.Instance.gameObject.SetActive(true);
            }
            _manager.OnShowBattleResult(result);
        }
    }
}
