/*
 * Runs the battle scene's presentation. Start creates empty actor, icon and action collections,
 * counts the first turn and wires the speed button. Update then plays queued actions one at a time
 * from the front of the list. Effects spawn at an actor's position and are mirrored for actors on
 * the positive x side.
 */
using UnityEngine;
using System.Collections.Generic;
using battle;

public class BattleManager : MonoBehaviour {

	public Vector3[] StartPosition;

	public Transform ActorRoot;

	public Dictionary<int, Actor> Actors;

	public Dictionary<int, UIBattleIcon> Icons;

	public Transform LeftIconRoot;

	public Transform RightIconRoot;

	public UIBattleIcon BattleIconPrefab;

	public GameObject BtnSpeedUp;

	List<PlayAction> _actions;

	/// <summary>
	/// Loads the prefab from Resources under fx/ and returns null if it is absent. A target missing
	/// from Actors throws KeyNotFoundException.
	/// </summary>
	public Transform PlayFx(string fx,int target){

		GameObject f = Resources.Load("fx/"+fx) as GameObject;

		if(f != null)
		{
			GameObject g = GameObject.Instantiate(f) as GameObject;
			g.transform.parent = ActorRoot;
			g.transform.localPosition = Actors[target].transform.localPosition;
			if(g.transform.localPosition.x > 0)
				g.transform.Rotate(Vector3.up,180);
			return g.transform;
		}
		return null;
	}

	public Vector3 GetFront(int target)
	{
		// Even ids get the point one unit towards +x and odd ids one unit towards -x; an actor
		// with id 2 at x -3 gives x -2.
		if(target%2 == 0)
		{
			Vector3 t = Actors[target].transform.localPosition;
			return new Vector3(t.x+1,t.y,t.z);
		}
		else
		{
			Vector3 t = Actors[target].transform.localPosition;
			return new Vector3(t.x-1,t.y,t.z);
		}

	}

	public void PlaySound(string name)
	{
		Debug.Log("PlaySound "+name);
	}

	int tuns;

	public BitmapFont bfTuns;

	public void AddTun()
	{
		tuns++;
		bfTuns.number = tuns;
	}

	public UILabel TextLable;


	/// <summary>
	/// Static, so the flag survives scene reloads. Start reapplies timeScale 2 from it, while
	/// OnDestroy resets timeScale but keeps the flag.
	/// </summary>
	static bool speedUp = false;

	void OnSpeedUp(GameObject go)
	{
		if(speedUp)
		{
			Time.timeScale = 1;
			speedUp = false;
		}
		else
		{
			Time.timeScale = 2;
			speedUp = true;
		}
	}

	void OnDestroy()
	{
		Time.timeScale = 1;
	}

	// Use this for initialization
	void Start () {
		AddTun();
		UIEventListener.Get(BtnSpeedUp.gameObject).onClick = OnSpeedUp;
		if(speedUp == true)
		{
			Time.timeScale = 2;
		}
		Actors = new Dictionary<int, Actor>();
		Icons = new Dictionary<int, UIBattleIcon>();
		_actions = new List<battle.PlayAction>();
	}
	
	// Update is called once per frame
	void Update () {

		// Only the head action is updated, and it is removed once its Update returns true, so the
		// next action starts on the following frame.
		if(_actions != null && _actions.Count > 0 && _actions[0].Update())
			_actions.RemoveAt(0);
	}

	
}
