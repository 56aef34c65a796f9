/*
 * An AI that stays put until the closest enemy is within its search range. It then walks to the
 * reachable tile nearest that enemy. Otherwise it attacks the closest enemy with a usable skill,
 * or waits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using battle;

public class StopAIController : AIController
{
	private int _searchRange;
	public StopAIController(int range)
	{
		_searchRange = range;
	}

	public override void OnUpdate ()
	{
		GameBattler _this = _battler;
		GameMapHand map = _battler.map as GameMapHand;

		if(map.pause == true)
			return;
		
		if (_this.can_move == true)
		{
			#region 发起攻击
			Path path = map.aStar.BFS(_this.x, _this.y, _this.movement()); 
			var target = map.FindEnemyClosest(_this);
			if(target != null)
			{
				int searchDistance = BattleAStar.Distance(_this, target);
				if(searchDistance <= _searchRange)
				{
					int registerStep = searchDistance;
					Node resultNode = null;
					// Scans the BFS grid for reachable tiles, keeping the one nearest the target,
					// with ties going to the tile nearer the battler. A tile must be strictly
					// closer than the current distance, so a unit already as close as it can get
					// stays put.
					for(int a = 0; a < 2*path.step+1; a ++)
					for(int b = 0; b < 2*path.step+1; b ++)
					{
						Node node = path.nodes[a, b];

						if(node.pass == false || node.parent == null)
							continue;

						int dist = distance(node.x, node.y, target.x, target.y);
						int dist_mySelf = distance(node.x, node.y, _battler.x, _battler.y);
						int dist_mySelf_best = dist_mySelf;
						if(resultNode != null)
						{
							dist_mySelf_best = distance(resultNode.x, resultNode.y, _battler.x, _battler.y);
						}
						if(dist < registerStep || (dist == registerStep && dist_mySelf < dist_mySelf_best))
						{
							registerStep = dist;
							resultNode = path.nodes[a, b];
						}
					}
					if(resultNode != null)
					{
						List<Node> moveNodeList = new List<Node>();
						// Follows parent links back to the start, then reverses them into a
						// start-first node list for GetMoveDirList.
						while(resultNode != null)
						{				
							moveNodeList.Add(resultNode);
							resultNode = resultNode.parent;
						}
						moveNodeList.Reverse();
						_this.Move(GameBattler.GetMoveDirList(moveNodeList));
						return;
					}
				}
			}
			#endregion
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
