using UnityEngine;

public class MainAudioStop : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // Silences the UIManager object's audio source while this scene runs; throws if no object
        // of that name exists.
        GameObject.Find("UIManager").audio.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
