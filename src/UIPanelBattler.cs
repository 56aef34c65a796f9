/*
 * Shows the selected battler's portrait, level, HP, SP, rage and state icons. Init binds a
 * battler, fills in the fixed fields and hands the battler to UIPanelSkillList. Update refreshes
 * the numbers every frame and rebuilds the state icons when the state count changes. btnIn and
 * btnOut move the character art between its scene position and x = 380.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelBattler : MonoBehaviour {

    public UILabel LabelName;

    public BitmapFont Level;

    public UISprite Icon1Frame;

    public UITexture SpriteIcon1;
    public UITexture SpriteIcon2;

    public UISlider SliderHP;
    public UISlider SliderEN;

    public UILabel LabelHP;
    public UILabel LabelEN;
    public UILabel LabelSP;	//精灵值
    public UILabel LabelRate;   //怒气


    public UIGrid StateRoot;
	public UIButtonState2 BtnChangeCard;

    public static UIPanelBattler Instance;
    Dictionary<GameBattler, int> btCount = new Dictionary<GameBattler, int>();

    GameBattler _battler;

    public GameObject btnIn;
    public GameObject btnOut;
    public GameObject charactorRoot;

    private Vector3 charactor_start_pos;

    /// <summary>
    /// Number of states drawn by the last UpdateState; Update compares it with the battler's
    /// current count to decide whether to rebuild.
    /// </summary>
    private int state_count = 0;


    /// <summary>
    /// Because Hide runs here, Start, with its button wiring and saved start position, waits until
    /// the panel is first shown.
    /// </summary>
    void Awake()
    {
        Instance = this;
        Hide();
    }
	void Start () {
        UIEventListener.Get(btnIn).onClick = OnClickIn;
        UIEventListener.Get(btnOut).onClick = OnClickOut;
        btnIn.SetActive(true);
        btnOut.SetActive(false);

        charactor_start_pos = charactorRoot.transform.localPosition;
    }

    void OnClickIn(GameObject go)
    {
        // Only x is set to a fixed value; y keeps its starting value and z becomes 0.
        charactorRoot.transform.localPosition = new Vector3(380, charactor_start_pos.y, 0);
        btnIn.SetActive(false);
        btnOut.SetActive(true);
    }

    void OnClickOut(GameObject go)
    {
        charactorRoot.transform.localPosition = charactor_start_pos;
        btnIn.SetActive(true);
        btnOut.SetActive(false);
    }

    void Update()
    {
        if (_battler != null)
        {
            // The float cast makes hp 30 of maxhp 120 give 0.25 rather than integer division's 0.
            SliderHP.value = (float)_battler.hp / _battler.maxhp();
            LabelHP.text = "HP "+_battler.hp + "/" + _battler.maxhp();
            LabelSP.text = "SP " + _battler.sp + "/" + _battler.maxsp();
            LabelRate.text = DataSet.text("ui_ql") + _battler.rage + "/" + _battler.maxrage();
            if(state_count != _battler.States.Count)
            {
                UpdateState();
            }
        }
    }

    public void Init(GameBattler battler)
    {
        Show();

        _battler = battler;
        Level.number = battler.level();
        LabelName.text = battler.name();
        Icon1Frame.color = GameCard.GetQualityColor(_battler.quality());
        SpriteIcon1.mainTexture = ResourceManager.LoadIcon(battler.icon1());
        SpriteIcon2.mainTexture = ResourceManager.LoadIcon(battler.icon2());
        SliderHP.value = (float)battler.hp / battler.maxhp();
        UpdateState();
        UIPanelSkillList.Instance.battler = battler;
        // Acts only while the skill list is open. A battler that can still move has the old range
        // cleared and its path drawn; otherwise a battler whose action has not ended gets a skill
        // chosen automatically.
        if (UIPanelSkillList.Instance.gameObject.activeSelf)
        {
            GameMapHand map = _battler.map as GameMapHand; 
            if (battler.can_move)
            {
                map.ClearRange();
                map.ShowPath(battler);
            }
            else
            {
                if (!battler.actionEnd)
                {
                    UIPanelSkillList.Instance.AutoSelectedSkill();
                }
            }
            
        }
       
    }


    public void UpdateState()
    {
        if (_battler != null)
        {
            int i;
            // Icons are rebuilt from scratch: the old children are destroyed, and one texture per
            // state id is added 50 units apart from x = 25, so the third state sits at x = 125.
            for (i = 0; i < StateRoot.transform.childCount; i++)
            {
                Destroy(StateRoot.transform.GetChild(i).gameObject);
            }
            int count = 0;
            foreach (int stateId in _battler.States.Keys)
            {
                UITexture t = NGUITools.AddChild<UITexture>(StateRoot.gameObject);
                t.mainTexture = ResourceManager.LoadIcon(DataSet.GetState(stateId).icon);
                t.MakePixelPerfect();
                t.transform.localPosition = new Vector3(count++ * 50 + 25, 0, 0);
            }
            state_count = _battler.States.Count;
            StateRoot.repositionNow = true;
           
        }
    }
    

	public void Hide () {
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Showing also rebuilds the state icons for the bound battler, if one is set.
	/// </summary>
	public void Show () {
		gameObject.SetActive (true);
        UpdateState();

	}

    void OnDestroy()
    {
        Instance = null;
    }
}
