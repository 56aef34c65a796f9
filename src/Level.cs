/*
 * Holds the selected battler and spawns particles. Awake publishes the component as Instance, and
 * OnDestroy clears it. SelectTarget drops the selection during AI control, video playback or
 * action playback, hiding the selection effect. Update keeps that effect 0.02 units above the
 * battler.
 */
using UnityEngine;

public class Level : MonoBehaviour {
	public UIActionNew uiactionPrefab;
	public UIDamage uidamagePrefab;
	public GameObject targetObject;
	public GameObject playerTargetObject;
	public GameObject playerSelectFX;
	public GameObject target;

	GameBattler _selected;

	public static Level Instance;

	public void SelectTarget(GameBattler bt)
	{
		if(GameMap.IsAIControl||GameMap.IsPlayVideo||GameMap.Instance.IsPlayAction())
			bt = null;
		_selected = bt;
		playerSelectFX.gameObject.SetActive(_selected!=null);
	}

	void Awake(){
		Instance = this;
	}
	
	// Update is called once per frame
	void Update () {

		if(_selected != null)
			playerSelectFX.transform.position = _selected.transform.position + new Vector3(0,0.02f,0);
	
	}

	public GameObject PlayParticle(string name,Vector3 worldPosition)
	{
		GameObject f = Resources.Load("fx/"+name) as GameObject;
		
		if(f != null)
		{
			// Spawned in world space with identity rotation and no parent; null when the fx/
			// prefab is missing.
			GameObject g = GameObject.Instantiate(f,worldPosition,Quaternion.identity) as GameObject;
			return g;
		}
		
		return null;
	}



	void OnDestroy()
	{
		Instance = null;
	}
}
