/*
 * Shows the summary of a replayed battle from GameMap.video: both sides' names, levels, icons and
 * a win or fail mark. Awake captures the two mark sprite names from the scene layout, taking the
 * attacker's as the win mark and the target's as the fail mark. Start then assigns them by
 * video.victory. Play Again destroys the current map and resends the stored video to GameWorld;
 * Exit returns to the main scene.
 */
using UnityEngine;

public class UIPanelBattleVideo : MonoBehaviour {
    public UILabel labelAttackerName;
    public BitmapFont fontAttackerLevel;
    public UITexture spriteAttackerIcon;
    public UISprite spriteAttackerMark;
    public UILabel labelTargetName;
    public BitmapFont fontTargetLevel;
    public UITexture spriteTargetIcon;
    public UISprite spriteTargetMark;

    public UIImageButton btnPlayAgain;
    public UIImageButton btnExit;

    /// <summary>
    /// Static, so these hold whatever the most recent Awake read.
    /// </summary>
    static string win_mark;
    static string failed_mark;

    public static UIPanelBattleVideo Instance;

    void Awake()
    {
        Instance = this;
        win_mark = spriteAttackerMark.spriteName;
        failed_mark = spriteTargetMark.spriteName;
        gameObject.SetActive(false);
    }
	void Start () {
        // Without a stored video the labels keep their scene values, but both buttons are still
        // wired.
        if (GameMap.video != null)
        {
            labelAttackerName.text = GameMap.video.attackerName;
            fontAttackerLevel.number = GameMap.video.attackerLevel;
            spriteAttackerIcon.mainTexture = ResourceManager.LoadIcon(GameMap.video.attackerIcon);

            labelTargetName.text = GameMap.video.targetName;
            fontTargetLevel.number = GameMap.video.targetLevel;
            spriteTargetIcon.mainTexture = ResourceManager.LoadIcon(GameMap.video.targetIcon);

            if (GameMap.video.victory)
            {
                spriteAttackerMark.spriteName = win_mark;
                spriteAttackerMark.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_win");

                spriteTargetMark.spriteName = failed_mark;
                spriteTargetMark.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_fail");
            }
            else
            {
                spriteAttackerMark.spriteName = failed_mark;
                spriteAttackerMark.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_fail");

                spriteTargetMark.spriteName = win_mark;
                spriteTargetMark.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_win");

            }
            
            
        }
        UIEventListener.Get(btnPlayAgain.gameObject).onClick = OnPlayAgain;
        UIEventListener.Get(btnExit.gameObject).onClick = OnExit;
        
	}
    /// <summary>
    /// The video is held in a local, the map is destroyed, and the video is then serialized into a
    /// new Msg and sent to GameWorld under the name PlayVideoAck.
    /// </summary>
    void OnPlayAgain(GameObject go)
    {
        GameWorld.Msg_s2c_PlayVideoAck ack = GameMap.video;

        ObjectManager.DestroyGameObject(GameMap.Instance);

        gameObject.SetActive(false);
        Msg msg = new Msg();
        msg.BodyPraseFrom(ack);

        GameWorld.Instance.SendMessage("PlayVideoAck", msg);

    }
    void OnExit(GameObject go)
    {
        GameMap.Instance.OnReturnToMainScene();
    }
	// Update is called once per frame
	void Update () {
	    
	}

    void OnDestroy()
    {
        Instance = null;
    }
}
