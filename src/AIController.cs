/*
 * Drives a computer-controlled battler on each update. When the battler can move and an enemy is
 * found, it first tries a skill on the closest enemy, then walks toward that enemy, and waits if
 * no step is possible. Otherwise it attacks with a usable skill or waits.
 */
using UnityEngine;
using battle;

public class AIController : Controller
{
	public bool appointment = false;

	public AIController()
	{
	}

	public override void OnSelect ()
	{
		base.OnSelect ();
	}

	public override void OnUpdate ()
	{
		GameBattler _this = _battler;
		GameMapHand map = _battler.map as GameMapHand;

		if(map.pause == true)
			return;

		if (_this.can_move == true)
		{
			var target = map.FindEnemyClosest(_this);
			if(target)
			{
				if (_this.actionEnd == false)
				{
					var desperateskill = _this.GetUsefullSkill(target);
					if (desperateskill != null)
					{
						_this.Attack(target.x, target.y, desperateskill);
						return;
					}
				}
				// The returned list starts at the battler's own tile, so a count of two or more
				// means there is at least one step to take.
				var pathlist = map.aStar.FindPath(_this.movement(), _this.x, _this.y, target.x, target.y);
				if (pathlist.Count >= 2)
				{
					_this.Move(GameBattler.GetMoveDirList(pathlist));
					return;
				}
				else
				{
					_this.Wait();
					return;
				}
			}
		}
		if (_this.actionEnd == false)
		{
			var target = map.FindEnemyClosest(_this);
			if(target == null)
			{
				_this.Wait();
				return;
			}

			var skill = _this.GetUsefullSkill(target);
			if (skill != null)
			{
				_this.Attack(target.x, target.y, skill);
				return;
			}
			else
			{
				_this.Wait();
				return;
			}
		}
	}

}
