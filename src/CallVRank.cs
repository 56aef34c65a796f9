using UnityEngine;

public class CallVRank : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Empty body; does nothing when called.
    /// </summary>
    public void VRankInfo()
    {
        
    }
}
