/*
 * Awake publishes this component statically, holding its UIRoot reference.
 */
using UnityEngine;

public class RootFind : MonoBehaviour {

	public UIRoot root;
	public static RootFind Instance; 
	void Awake()
	{
			Instance = this;
	}
	void Start () {
	}
	
	void Update () {
	
	}
}
