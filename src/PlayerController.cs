/*
 * A player-side controller that only forwards binding and selection to the base. It keeps the
 * empty OnUpdate, so it issues no actions itself.
 */
using UnityEngine;

public class PlayerController : Controller
{
	GameMapHand map;

	Vector2 touchStartPosition;

	public PlayerController()
	{
	}

	public override void Bind(GameBattler battler)
	{
		base.Bind(battler);
	}

	public override void OnSelect()
	{
		base.OnSelect();
	}

	public override void OnDeselect()
	{
		base.OnDeselect();
	}

	GameBattler target {get { return _battler; }}
}
