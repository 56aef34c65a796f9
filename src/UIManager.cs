using UnityEngine;

public class UIManager : MonoBehaviour {

	public static UIManager Instance;

	public GameObject[] UIList;
	//UI总场景
	public UIRoot Root;

	/// <summary>
	/// Set in the constructor as well as Awake, so Instance is filled before Awake runs.
	/// </summary>
	public UIManager()
	{
		Instance = this;
	}
	void Awake()
	{
		Instance = this;
	}
	// Use this for initialization
	void Start () 
	{
		// Turned off on start; UILaboratory.Close turns it back on.
		GameObject.Find("UIManager").audio.enabled = false;
	}
	void OnDestroy()
	{
		Instance = null;
	}
	// Update is called once per frame
	void Update () {
	
	}

}
