/*
 * Lets the player drag to turn the attacker on a GameMapFactory map and click to fire a random
 * attack skill. Both do nothing when the current map is not a GameMapFactory or has no attacker.
 */
using UnityEngine;

public class CharactorAnimation : MonoBehaviour {
	public float rotateSpeed = 2000.0f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDrag(Vector2 delta){
		Debug.Log(delta);
		GameMapFactory gameMap = GameMap.Instance as GameMapFactory;
		if(gameMap != null && gameMap.attacker != null)
		{
			// The turn is scaled by frame time and goes the opposite way to a horizontal drag.
			gameMap.attacker.transform.Rotate(Vector3.up, -delta.x * rotateSpeed * Time.deltaTime, Space.Self);
		}
			
	}

	void OnClick()
	{
		GameMapFactory gameMap = GameMap.Instance as GameMapFactory;
		if(gameMap != null && gameMap.attacker != null)
		{
			gameMap.AttackRandomSkill();
		}

	}
}
