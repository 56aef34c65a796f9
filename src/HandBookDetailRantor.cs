using UnityEngine;

/// <summary>
/// Attached by HandBookDetailPanel to the model texture; a horizontal drag turns the object named
/// ActorRoot around its own Y axis.
/// </summary>
public class HandBookDetailRantor : MonoBehaviour {

	private GameObject	actorRoot;
	public float			rotateSpeed = 60f;

	// Use this for initialization
	void	Start () {
		// Found once at Start; if ActorRoot is missing, drags do nothing.
		actorRoot = GameObject.Find("ActorRoot");
	}
	
	void	OnDrag( Vector2 v2 ){
		if( actorRoot != null ){
			// The turn scales with frame time, so the same drag turns less at higher frame rates.
			// Dragging right turns it the negative way.
			actorRoot.transform.Rotate( Vector3.up, -v2.x * rotateSpeed*Time.deltaTime, Space.Self );
		}
	}


	// Update is called once per frame
	void	Update () {
	
	}
}
