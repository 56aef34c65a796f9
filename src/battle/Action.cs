/*
 * Battle actions that serialise to and from Document nodes by key and, through Apply, change
 * battlers on GameMap.Instance. Each subclass sets its type code in the constructor. user is the
 * acting battler's id, looked up with FindBattler. Loading reads each key with the current value
 * or a fixed default as fallback, and saving writes the same keys.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace battle
{
	public class Action
	{
		public int type;
		public long user;

		public Action()
		{
		}

		public virtual void OnSerialize(bool load, Document.SNode node)
		{
			if (load)
			{
				type = node.get("type", type);
				user = node.get("user", user);
			}
			else
			{
				node.put("type", type);
				node.put("user", user);
			}
		}

		public virtual void Apply()
		{
		}
	}

	/// <summary>
	/// Holds the target and state id shared by the add and remove state actions. It adds
	/// serialisation only, so those actions inherit the empty Apply.
	/// </summary>
	public class StateAction : Action
	{
		private long target;
		private int stateId;

		public StateAction()
		{
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				target = node.get("target", target);
				stateId = node.get("stateId", stateId);
			}
			else
			{
				node.put("target", target);
				node.put("stateId", stateId);
			}
		}
	}

	public class WaitAction : Action
	{
		public WaitAction()
		{
			type = (int)ActionType.Wait;
		}

		public override void Apply()
		{
			GameBattler battler = GameMap.Instance.FindBattler(user);
			// Waiting ends the battler's action for this turn.
			battler._actionEnd = true;
		}
	}

	public class BattleResultAction : Action
	{
		public int winner;

		public BattleResultAction()
		{
			type = (int)ActionType.BattleEnd;
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				winner = node.get("winner", 0);
			}
			else
			{
				node.put("winner", winner);
			}
		}
	}

	public class SkillAction : Action
	{
		public SkillResult attack;
		public SkillResult counterattack;

		public SkillAction()
		{
			type = (int)ActionType.UseSkill;
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				// attack is always read. counterattack is optional and stays null on load when its
				// child node is missing.
				Document.SNode child = node.getChild("attack");
				attack = new SkillResult();
				attack.OnSerialize(load, child);

				child = node.getChild("counterattack");
				if (child != null)
				{
					counterattack = new SkillResult();
					counterattack.OnSerialize(load, child);
				}
			}
			else
			{
				Document.SNode child = node.putChild("attack");
				attack.OnSerialize(load, child);

				if (counterattack != null)
				{
					child = node.putChild("counterattack");
					counterattack.OnSerialize(load, child);
				}
			}
		}

		public override void Apply()
		{
			GameBattler battler = GameMap.Instance.FindBattler(user);
			battler.ApplySkill(this);
		}
	}

	public class MoveAction : Action
	{
		public int[] path;

		public MoveAction()
		{
			type = (int)ActionType.Move;
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				path = node.get("path", new int[0]);
			}
			else
			{
				node.put("path", path);
			}
		}

		public override void Apply()
		{
			GameBattler battler = GameMap.Instance.FindBattler(user);
			battler.ApplyMove(path);
			// ApplyMove runs first, and then the battler is flagged as having moved.
			battler._moveEnd = true;
		}
	}

	public class BackAction : Action
	{
		public BackAction()
		{
			type = (int)ActionType.Back;
		}

		public override void Apply()
		{
			GameBattler battler = GameMap.Instance.FindBattler(user);
			battler.ApplyBack();
		}
	}

	public class ChangeTunAction : Action
	{
		public int next_tun_group_id;

		public ChangeTunAction()
		{
			type = (int)ActionType.AddTun;
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				next_tun_group_id = node.get("next_tun_group_id", next_tun_group_id);
			}
			else
			{
				node.put("next_tun_group_id", next_tun_group_id);
			}
		}

		/// <summary>
		/// Tuns rises only when the next group id is lower than the current PlayCamp. Going from
		/// group 2 to group 1 counts a new turn, while 1 to 2 does not. Battlers in the next group
		/// get OnNewTun, and every other battler has its action flag cleared. PlayCamp is set last
		/// so the comparison above sees the old value.
		/// </summary>
		public override void Apply()
		{
			GameMap map = GameMap.Instance;
			if (next_tun_group_id < map.PlayCamp)
			{
				map.Tuns++;
			}

			// The loop iterates a copy, so it does not depend on map.aStar.actors staying
			// unchanged while OnNewTun runs.
			List<GameActor> actorList = new List<GameActor>();
			actorList.AddRange(map.aStar.actors);
			foreach (GameActor actor in actorList)
			{
				GameBattler battler = actor as GameBattler;
				if (battler != null)
				{
					if (next_tun_group_id == battler.group.id)
					{
						battler.OnNewTun();
					}
					else
					{
						battler._actionEnd = false;
					}
				}
			}
			map.PlayCamp = next_tun_group_id;
		}
	}

	public class SummonAction : Action
	{
		public long[] actors;

		public SummonAction()
		{
			type = (int)ActionType.Summon;
		}

		public override void OnSerialize(bool load, Document.SNode node)
		{
			base.OnSerialize(load, node);
			if (load)
			{
				actors = node.get("actors", new long[0]);
			}
			else
			{
				node.put("actors", actors);
			}
		}

		public override void Apply()
		{
			// Ids are summoned in array order, and an empty array summons nothing.
			for (int i = 0; i < actors.Length; i++)
			{
				GameMap.Instance.Summon(actors[i]);
			}
		}
	}

	public class AddStateAction : StateAction
	{
		public AddStateAction()
		{
			type = (int)ActionType.AddState;
		}
	}

	public class RemoveStateAction : StateAction
	{
		public RemoveStateAction()
		{
			type = (int)ActionType.RemoveState;
		}
	}
}
