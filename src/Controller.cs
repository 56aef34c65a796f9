/*
 * The base for objects that decide a battler's actions. Bind links battler and controller both
 * ways. Selection updates the level and the battler panel, and the camera when camera lock is
 * enabled.
 */
using System;
using UnityEngine;

public class Controller
{
	protected GameBattler _battler;

	public Controller()
	{
	}

	public virtual void Bind(GameBattler battler)
	{
		_battler = battler;
		battler.controller = this;
	}

	public virtual void OnSelect()
	{
		Level.Instance.SelectTarget(_battler);
		UIPanelBattler.Instance.Init(_battler);
		if(DataSet.world.client_camera_lock_select)
		{
			CameraControl.Instance.targetActor = _battler;
		}
	}

	public virtual void OnDeselect()
	{
		Level.Instance.SelectTarget(null);
	}

	public virtual void OnUpdate()
	{

	}

	/// <summary>
	/// Manhattan distance: (1,1) to (3,4) gives 5.
	/// </summary>
	protected int distance(int x1, int y1, int x2, int y2)
	{
		return Math.Abs(x2-x1) + Math.Abs(y2-y1);
	}

	public virtual Skill GetUsefulCounterAttackSkill(GameBattler target)
	{
		return _battler.GetUsefullSkill(target);
	}
}
