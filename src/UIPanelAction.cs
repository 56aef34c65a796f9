/*
 * Shows the action menu for the local player's current battler and passes each button click to the
 * hand-controlled map. InitAction decides whether the panel may appear at all. It then chooses
 * whether Move or Back is visible and whether Skill and Spirit are enabled. Move, Back and a
 * successful skill pick each subscribe a one-shot battler callback that runs InitAction again when
 * the action ends, so the menu refreshes itself. Other code reaches the panel through the static
 * Instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelAction : MonoBehaviour {
    /// <summary>
    /// Indexed by ActionType cast to int, so the inspector order must be Move, Back, Skill, Spirit,
    /// Wait; Start and InitAction read five entries.
    /// </summary>
    public UIImageButton2[] btnActionPrefab;
    public UISprite skillRoot;
	public UISprite spiritRoot;
	public UISkill[] skillPrefab;
    public UISpiritSKill[] spiritSkillPrefab;
    public Animation Grid;
    GameBattler _battler;
    /// <summary>
    /// These values are used as indices into btnActionPrefab, so reordering them rewires which
    /// handler each button gets.
    /// </summary>
    enum ActionType { 
        Move,
        Back,
        Skill,
        Spirit,
        Wait
    }

	public UIImageButton  btnUndo;

    UIGrid subMenu;
    /// <summary>
    /// Built fresh on every read, and only buttons whose GameObject is active are included, so
    /// whichever of Move or Back InitAction hid is left out.
    /// </summary>
    public Transform[] mainMenus
    {
        get
        {
            List<Transform> menus = new List<Transform>();
            for (int i = 0; i < btnActionPrefab.Length; i++)
            {
                if (btnActionPrefab[i].gameObject.activeSelf)
                {
                    menus.Add(btnActionPrefab[i].transform);
                }
            }
            return menus.ToArray();
        }
    }

    /// <summary>
    /// Checks the skill root before the spirit root, so only one sub-menu's slots are returned;
    /// when neither root is active the array is empty.
    /// </summary>
    public Transform[] subMenus
    {
        get
        {
            List<Transform> menus = new List<Transform>();
            if (skillRoot.gameObject.activeSelf)
            {
                for (int i = 0; i < skillPrefab.Length; i++)
                {
                    menus.Add(skillPrefab[i].transform);
                }
            }
            else if (spiritRoot.gameObject.activeSelf)
            {
                for (int i = 0; i < spiritSkillPrefab.Length; i++)
                {
                    menus.Add(spiritSkillPrefab[i].transform);
                }
            }
            return menus.ToArray();
        }
    }

    public static UIPanelAction Instance;
    /// <summary>
    /// Starts hidden, so Start does not run until InitAction first activates the panel.
    /// </summary>
    void Awake()
    {
        Instance = this;
        skillRoot.gameObject.SetActive(false); 
        
        gameObject.SetActive(false);
    }
	/// <summary>
	/// Wires each main button to its handler by ActionType index, and wires every skill and
	/// spirit-skill slot to a shared selection handler.
	/// </summary>
	void Start () {
        UIEventListener.Get(btnActionPrefab[(int)ActionType.Move].gameObject).onClick = OnMove;
        UIEventListener.Get(btnActionPrefab[(int)ActionType.Back].gameObject).onClick = OnBack;
		
		UIEventListener.Get (btnActionPrefab [(int)ActionType.Skill].gameObject).onClick = OnSkill;
		UIEventListener.Get (btnActionPrefab [(int)ActionType.Spirit].gameObject).onClick = OnSpiritSkill;
		UIEventListener.Get (btnActionPrefab [(int)ActionType.Wait].gameObject).onClick = OnWait;
		UIEventListener.Get(btnUndo.gameObject).onClick = OnUndo;
        for (int i = 0; i < skillPrefab.Length; i++)
        {
            UIEventListener.Get(skillPrefab[i].gameObject).onClick = OnSelectSkill;
        }
        for (int i = 0; i < spiritSkillPrefab.Length; i++)
        {
            UIEventListener.Get(spiritSkillPrefab[i].gameObject).onClick = OnSelectSpiritSkill;
        }
    }
	
	// Update is called once per frame
	void Update () {
	   
	}

    /// <summary>
    /// Each failed check hides the panel and returns before _battler is replaced. The menu
    /// therefore appears only outside video playback, on a GameMapHand whose PlayCamp equals the
    /// local group id, for a PlayerController battler whose action has not ended.
    /// </summary>
    public void InitAction( GameBattler battler) {
        if (GameMap.IsPlayVideo)
        {
            gameObject.SetActive(false);
            return;
        }

        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map == null)
        {
            gameObject.SetActive(false);
            return;
        }


        if(map.PlayCamp != map.LocalPlayerGroup.id)   
        {
            gameObject.SetActive(false);
            return;
        }
        if (battler.actionEnd) {
            gameObject.SetActive(false);
            return;
        }

        if (battler.controller == null || !(battler.controller is PlayerController))
        {
            gameObject.SetActive(false);
            return;
        }

        _battler = battler;

        //当前移动未结束 
        if (battler.can_move)
        {
            // There are three cases: can_move shows an enabled Move; otherwise _moveEnd swaps in
            // an enabled Back; if neither holds, Move stays visible but disabled and Back is
            // hidden.
            btnActionPrefab[(int)ActionType.Move].gameObject.SetActive(true);
            btnActionPrefab[(int)ActionType.Move].isEnabled = true;
            btnActionPrefab[(int)ActionType.Back].gameObject.SetActive(false);
        }
        else if(battler._moveEnd) {
            btnActionPrefab[(int)ActionType.Move].gameObject.SetActive(false);
            btnActionPrefab[(int)ActionType.Back].gameObject.SetActive(true);
            btnActionPrefab[(int)ActionType.Back].isEnabled = true;
        }
        else {
            btnActionPrefab[(int)ActionType.Move].gameObject.SetActive(true);
            btnActionPrefab[(int)ActionType.Move].isEnabled = false;
            btnActionPrefab[(int)ActionType.Back].gameObject.SetActive(false);
        }
        
        // Skill is enabled when the world flag is set or skill1 or skill2 passes skill_can_use;
        // the Spirit block below applies the same rule to skill3 and skill4.
        if (DataSet.world.client_map_show_unusefull_skill_menu || _battler.skill_can_use(_battler.skill1()) ||
            _battler.skill_can_use(_battler.skill2()))
        {
            btnActionPrefab[(int) ActionType.Skill].isEnabled = true;
        }
        else
        {
            btnActionPrefab[(int)ActionType.Skill].isEnabled = false;
        }

        if (DataSet.world.client_map_show_unusefull_skill_menu || _battler.skill_can_use(_battler.skill3()) ||
            _battler.skill_can_use(_battler.skill4()))
        {
            btnActionPrefab[(int)ActionType.Spirit].isEnabled = true;
        }
        else
        {
            btnActionPrefab[(int)ActionType.Spirit].isEnabled = false;
        }
       
        // Closing both sub-menus and replaying the Grid animation means every refresh returns to
        // the main menu.
        skillRoot.gameObject.SetActive(false);
        spiritRoot.gameObject.SetActive(false);
		Grid.gameObject.SetActive(true);
        Grid.Play();
        if (mainMenus.Length > 0)
        {
            gameObject.SetActive(true);
        }else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Refreshes the menu on the stored battler and then unsubscribes, so one finished move gives
    /// one refresh; the Back and Skill callbacks follow the same pattern.
    /// </summary>
    void OnBattlerMoveEnd(GameBattler bt)
    {
        InitAction(_battler);
        _battler.onMoveEnd -= OnBattlerMoveEnd;
    }

    void OnBattlerBackEnd(GameBattler bt)
    {
        InitAction(_battler);
        _battler.onBackEnd -= OnBattlerBackEnd;
    }

    void OnBattlerSkillEnd(GameBattler bt)
    {
        InitAction(_battler);
        _battler.onSkillEnd -= OnBattlerSkillEnd;
    }

    /// <summary>
    /// The grid is hidden while the map runs the move, and OnBattlerMoveEnd brings the menu back
    /// when the battler raises onMoveEnd.
    /// </summary>
    void OnMove(GameObject go)
    {
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            // Disabled buttons still receive clicks, so the enabled check is made here.
            if (go.GetComponent<UIImageButton2>().isEnabled == false)
            {
                return;
            }
            map.OnMove();
			Grid.gameObject.SetActive (false);
            _battler.onMoveEnd += OnBattlerMoveEnd;
        }
    }
    void OnBack(GameObject go)
    {
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            map.OnBack();
            _battler.onBackEnd += OnBattlerBackEnd;
        }
    }


	//技能子菜单
	void OnSkill(GameObject go){
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            if (go.GetComponent<UIImageButton2>().isEnabled == false)
            {
                return;
            }
            // Opening the skill root and closing the spirit root makes subMenus return the skill
            // slots; slots 1 and 2 receive skill1 and skill2.
            skillRoot.gameObject.SetActive(true);
		    spiritRoot.gameObject.SetActive(false);
		    skillPrefab[1].Init(_battler, _battler.skill1());
            skillPrefab[2].Init(_battler, _battler.skill2());

		    // A new UIGrid child is added to the clicked button on every click and is kept in
		    // subMenu; the previous one is destroyed.
		    if (subMenu != null)
		    {
		        Destroy(subMenu.gameObject);
		    }
		    subMenu = NGUITools.AddChild<UIGrid>(go);
            subMenu.transform.localPosition += new Vector3(200, 0, 0);
            subMenu.arrangement = UIGrid.Arrangement.Vertical;
            subMenu.cellWidth = 200;
            subMenu.cellHeight = 70;
        }
	}
    //技能界面选择技能
    void OnSelectSkill(GameObject go)
    {
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            // Only a positive result from the map hides the grid and waits for onSkillEnd; zero or
            // a negative result leaves the menu unchanged. The spirit-skill handler below works
            // the same way.
            Skill skill = go.GetComponent<UISkill>().skill;
            int result = map.OnSelectSkill(skill);
            if (result > 0)
            {
                Grid.gameObject.SetActive(false);
                _battler.onSkillEnd += OnBattlerSkillEnd;
            }
        }
    }
	//精灵技能选择
	void OnSelectSpiritSkill(GameObject go){
		GameMapHand map = GameMap.Instance as GameMapHand;
		if (map != null)
		{
			Skill skill = go.GetComponent<UISpiritSKill>().skill;
		    int result = map.OnSelectSkill(skill);
		    if (result > 0)
		    {
		        Grid.gameObject.SetActive(false);
		        _battler.onSkillEnd += OnBattlerSkillEnd;
		    }
        }

	}
	//精灵技能子菜单
	void OnSpiritSkill(GameObject go){
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            if (go.GetComponent<UIImageButton2>().isEnabled == false)
            {
                return;
            }
            // Mirrors OnSkill: opens the spirit root, closes the skill root, and fills slots 0 and
            // 1 with skill3 and skill4.
            spiritRoot.gameObject.SetActive(true);
		    skillRoot.gameObject.SetActive(false);
		    spiritSkillPrefab[0].Init(_battler,_battler.skill3());
		    spiritSkillPrefab[1].Init(_battler,_battler.skill4());
        }
	}

	void OnWait(GameObject go){
        GameMapHand map = GameMap.Instance as GameMapHand;
        if (map != null)
        {
            // No end callback is subscribed here, so this panel does not refresh itself after
            // Wait.
            map.OnWait();
            Grid.gameObject.SetActive(false);
        }
	}

	
 
	void OnUndo(GameObject go){
		Grid.gameObject.SetActive (true);
	}

    void OnDestroy() {
        Instance = null;
    }
}
