/*
 * Runs battles one battler at a time in speed order instead of by camp. Update sorts the actor
 * list by ascending speed and walks it from index 0 through action_target. After the last battler
 * ends its action, it queues a turn change. When that AddTun action finishes, OnPlayActionEnd
 * re-sorts and restarts at the first actor. Each battler is driven by its AIController if bound,
 * otherwise by touch input.
 */
using UnityEngine;

public abstract class GameMapHand2 : GameMapHand
{
    GameBattler _action_battler;

    public override void Start()
    {
        base.Start();
    }
	/// <summary>
	/// Calls OnNewTun on the incoming battler and swaps selection callbacks. It then assigns
	/// target, which resets the step and overlays and calls OnSelect again.
	/// </summary>
	public override GameBattler action_target
	{
		get { return  _action_battler; }
		set 
		{ 
            _actionStep = ActionStep.eAS_None;
            ClearPath();
            ClearRange();
            if (value != null)
            {
                value.OnNewTun();
            }
            if (_action_battler != null)
            {
                _action_battler.controller.OnDeselect();
            }
            _action_battler = value;
            if (_action_battler != null)
            {
                _action_battler.controller.OnSelect();
            }
            target = _action_battler; 
        }
	}

    void SortBattlers()
    {
        aStar._actors.Sort((o1, o2) => 
        {
            if (o1 is GameBattler && o2 is GameBattler)
            {
                GameBattler b1 = (GameBattler)o1;
                GameBattler b2 = (GameBattler)o2;
                // Battlers are sorted by ascending speed; equal speeds end in no set order.
                return b1.speed().CompareTo(b2.speed());
            }
            return 0;
        });
    }

	protected override void OnPlayActionEnd(battle.Action ac)
	{
		base.OnPlayActionEnd(ac);
		if (ac.type == (int)battle.ActionType.AddTun)
		{
			//对行动速度进行排序
			SortBattlers();
			// Assigns the field directly, so OnNewTun and the selection callbacks do not run here.
			_action_battler = (GameBattler)aStar._actors[0];
		}
	}

    /// <summary>
    /// Turn change that increments Tuns and sets PlayCamp to next_tun_group_id. Its AddTun type
    /// triggers the re-sort above.
    /// </summary>
    public class ChangeTunAction2 : battle.ChangeTunAction
    {
        public ChangeTunAction2()
        {
            type = (int)battle.ActionType.AddTun;
        }

        public override void Apply()
        {
            GameMapHand2 m = (GameMapHand2)GameMap.Instance;
            m.Tuns++;
            m.PlayCamp = next_tun_group_id;
        }
    }
    

	public override void Update()
	{
		UpdateActions();
        if (actions.Count == 0)
        {
			//检验战局是否结束
			bool bJudge = Judge();
			if (bJudge || actions.Count > 0)
				return;

            // On the first idle frame, the order is built, the local group's camp is set, and the
            // slowest battler at index 0 acts first.
            if (action_target == null)
            {
                SortBattlers();
                PlayCamp = LocalPlayerGroup.id;
                action_target = (GameBattler)aStar._actors[0];
            }

            //更改battler
            if (action_target.actionEnd)
            {
                // Stepping past the last actor queues a turn change for the same camp instead of
                // wrapping to index 0.
                int startIndex = aStar._actors.IndexOf(action_target);
                startIndex++;
                if (startIndex == aStar._actors.Count)
                {
                    startIndex = 0;
                    ActionChangeTun(PlayCamp);
                    return;
                }
                action_target = (GameBattler)aStar._actors[startIndex];
            }

            AIController aiController = action_target.controller as AIController;
            if (aiController != null)
            {
                aiController.OnUpdate();
            }
            else
            {
                ProcessInput();
            }
        }
	}
}
