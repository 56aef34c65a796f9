/*
 * Shows a waiting overlay kept as one static instance. Show creates it from the UIWaiting resource
 * if needed and restarts its countdown. Update reveals the animation after one second and fires
 * onTimeOver once when the countdown ends. Hide only deactivates the object, so later calls reuse
 * it.
 */
using UnityEngine;
using static GameWorld;

public class UIWaiting : MonoBehaviour
{ 	
	float timer;
	float showAnimTimer;
    float DefaultWaitTime = 10f;

	public GameObject AnimRoot;
	
	bool notifyRelogin;

    public static UIWaiting Instance;

    public delegate void eventWaitTimeOver();

    public eventWaitTimeOver onTimeOver = null;
	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {

        timer -= RealTime.deltaTime;
        showAnimTimer += RealTime.deltaTime;
		
		if(!AnimRoot.activeSelf && showAnimTimer > 1.0f)
		{
			AnimRoot.SetActive(true);
		}
		
		// notifyRelogin latches after the first firing, so the callback runs once per Init rather
		// than on every later frame; Init clears it again.
		if(timer <= 0 && !notifyRelogin)
		{
			if(onTimeOver != null)
				onTimeOver();
			notifyRelogin = true;
		}
	}
    
	void Init(float wait_time)
    {
        this.gameObject.SetActive(true);
        timer = wait_time;
		
		showAnimTimer = 0;
		AnimRoot.SetActive(false);
		notifyRelogin = false;
    }
	
    void OnDestroy() 
    {
        Instance = null;    
    }
	
	public static void Show()
	{
		if(Instance == null)
		{
			Open();
		}
        // Open sets Instance, and Init reactivates the object if Hide had deactivated it, so each
        // Show restarts both timers.
        Instance.Init(Instance.DefaultWaitTime);
	}
    public static void Show(float wait_time)
    {
        if (Instance == null)
        {
            Open();
        }
        Instance.Init(wait_time);
    }

    public static void Hide()
    {
        if (Instance != null) { Instance.gameObject.SetActive(false); }
    }

    public static UIWaiting Open()
    {
        if (Instance != null) { return Instance; }
        Instance = ((GameObject)GameObject.Instantiate(Resources.Load("UIWaiting"))).GetComponent<UIWaiting>();
        return Instance;
    }
}
