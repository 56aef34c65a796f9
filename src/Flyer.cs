using UnityEngine;

public class Flyer : MonoBehaviour {

	public delegate void OnFlyEnd();

	GameMap _manager;
	config_effect _fx;
	Vector3 _startPos;
	Vector3 _targetPos;

	float _flyDistance;

	// Use this for initialization
	void Start () {
	
	}

	bool	update = false;
	// Update is called once per frame
	void Update () {
		if(update)
		{
			// _flyDistance counts distance, not seconds, because MoveTowards caps movement at it. For
			// example, flySpeed 10 after 0.5 s gives 5 units from the start.
			_flyDistance+=Time.deltaTime*_fx.flySpeed;
			transform.localPosition = Vector3.MoveTowards(_startPos,_targetPos,_flyDistance);
			// Exact equality holds because MoveTowards returns the target itself once it is within
			// reach.
			if(transform.localPosition == _targetPos)
			{
				update = false;
				Destroy(gameObject);
				if(onFlyEnd != null)
				{
					onFlyEnd();
					// Cleared so that OnDestroy, which fires after the deferred Destroy, does not
					// call it again.
					onFlyEnd = null;
				}
			}
		}
	}

	void OnDestroy()
	{
		// Also fires when the flyer is destroyed before arriving, so callers are still notified.
		if(onFlyEnd != null)
		{
			onFlyEnd();
			onFlyEnd = null;
		}
	}


	OnFlyEnd onFlyEnd;


	public void InitStart(GameMap mgr,Vector3 start,Vector3 target,config_effect fx,OnFlyEnd feEvent)
	{
		update = true;

		_manager = mgr;
		_fx = fx;
		
		_startPos = start;
		_targetPos = target;
		
		transform.rotation = Quaternion.LookRotation(_targetPos-_startPos);
		
		transform.localPosition = _startPos;

		onFlyEnd = feEvent;
	}

}
