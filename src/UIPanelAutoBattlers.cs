/*
 * Builds one UIAutoBattler entry under battlerRoot for each battler in the local player's group on
 * a hand-controlled map. Start calls Init, and Init can be called again through Instance; it
 * destroys the previous entries first, so repeated calls do not stack.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelAutoBattlers : MonoBehaviour {
    public static UIPanelAutoBattlers Instance;
    public List<UIAutoBattler> battlers = new List<UIAutoBattler>();

    public GameObject uiAutoBattlerPrefab;
    public UIGrid battlerRoot;

    public static bool forceShow;
    public void Init()
    {
        Debug.Log("Init " + GameMap.Instance.aStar.actors.Count);
        foreach (UIAutoBattler ba in battlers)
        {
            Destroy(ba.gameObject);
        }
        battlers.Clear();
        battlers = new List<UIAutoBattler>();
        GameMapHand map = GameMap.Instance as GameMapHand;
        // On any other map type, or during video playback, the list is left empty.
        if (map != null && !GameMap.IsPlayVideo)
        {
            foreach (GameActor act in GameMap.Instance.aStar.actors)
            {
                GameBattler battler = act as GameBattler;
                if (battler != null && battler.group.id == map.LocalPlayerGroup.id)
                {
                    UIAutoBattler uiBattler = NGUITools.AddChild(battlerRoot.gameObject, uiAutoBattlerPrefab.gameObject).GetComponent<UIAutoBattler>();
                    uiBattler.Init(battler);
                    battlers.Add(uiBattler);
                }
            }
            // Asks the grid to lay out the newly added children.
            battlerRoot.repositionNow = true;
        }
    }
    void Awake() {
        Instance = this;
        
    }
    void Start () {
        Init();
	}

	// Update is called once per frame
	void Update () {
	
	}

    void OnDestroy()
    {
        Instance = null;
    }
}
