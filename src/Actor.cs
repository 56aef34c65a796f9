/*
 * Animates a unit's model. Update slides it between local positions while the Animator's "speed"
 * float is 1, and Action plays one of the cached attack, skill, evade or hit states, picked by
 * enum or by a substring of a name.
 */
using System;
using UnityEngine;

public class Actor : MonoBehaviour
{
	public enum ActionType
	{
		eAT_None,
		eAT_Attack,
		eAT_Skill1,
		eAT_Skill2,
		eAT_Hit,
	}

	Animator anim;
	public float moveSpeed = 0.1f;
	bool moving = false;
	Vector3 start;
	Vector3 target;

	/// <summary>
	/// Full-path hashes of the Base Layer states are computed once and passed to Animator.Play.
	/// </summary>
	static int idle = Animator.StringToHash("Base Layer.idle");
	static int move = Animator.StringToHash("Base Layer.move");
	static int attack = Animator.StringToHash("Base Layer.attack");
	static int skill1 = Animator.StringToHash("Base Layer.skill1");
	static int skill2 = Animator.StringToHash("Base Layer.skill2");
	static int eva = Animator.StringToHash("Base Layer.eva");
	static int hit = Animator.StringToHash("Base Layer.hit");

	void Start()
	{
		anim = GetComponentInChildren<Animator>();
		target = transform.localPosition;
	}

	void Update()
	{
		UpdateMove();
	}

	private float moveTime = 0;

	void UpdateMove()
	{
		if (moving)
		{
			anim.SetFloat("speed", 1f);

			// moveTime is progress from 0 to 1, and dividing by moveSpeed makes moveSpeed the
			// duration in seconds: 0.5 reaches the target after half a second. Clamping to 1 lets
			// the equality test below end the move exactly.
			moveTime += Time.deltaTime * (1 / moveSpeed);
			moveTime = Mathf.Min(moveTime, 1f);
			transform.localPosition = Vector3.Lerp(start, target, moveTime);

			if (moveTime == 1f)
				moving = false;
		}
		else
		{
			anim.SetFloat("speed", 0f);
		}
	}

	public void MoveTo(Vector3 targetPos, float ms)
	{
		start = transform.localPosition;
		target = targetPos;
		moveSpeed = ms;
		moving = true;
		moveTime = 0;
	}

	public void Action(ActionType at)
	{
		switch (at)
		{
			case ActionType.eAT_Attack:
				anim.Play(attack);
				break;
			case ActionType.eAT_Skill1:
				anim.Play(skill1);
				break;
			case ActionType.eAT_Skill2:
				anim.Play(skill2);
				break;
			case ActionType.eAT_Hit:
				anim.Play(hit);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The checks run in order, so a name containing both "attack" and "hit" plays attack. A name
	/// matching none leaves the animation unchanged.
	/// </summary>
	public void Action(String name)
	{
		if(name.Contains("attack"))
		{
			anim.Play(attack);
		}
		else if(name.Contains("skill1"))
		{
			anim.Play(skill1);
		}
		else if(name.Contains("skill2"))
		{
			anim.Play(skill2);
		}
		else if(name.Contains("eva"))
		{
			anim.Play(eva);
		}
		else if(name.Contains("hit"))
		{
			anim.Play(hit);
		}
	}
}
