/*
 * Starts hidden; clicking anywhere on the background sprite returns to the main scene through
 * GameMap.
 */
using UnityEngine;

public class UIPanelBattleFailed : MonoBehaviour {
    public static UIPanelBattleFailed Instance;
    public UISprite spriteBG;
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }
    void Start()
    {
        UIEventListener.Get(spriteBG.gameObject).onClick = OnClickScreen;
    }

    void OnClickScreen(GameObject go)
    {
        GameMap.Instance.OnReturnToMainScene();
    }
    void Update()
    {

    }

    void OnDestroy()
    {
        Instance = null;
    }
}
