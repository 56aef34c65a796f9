/*
 * Turns touch input on a grid battle map into select, move, skill, wait and back commands for the
 * local side's battlers, and draws path, range and arrow overlays for them. Update first drains
 * queued actions. Once none remain and Judge reports no game over, it either reacts to a finished
 * action through ActionOnce, lets the selected battler's controller run, or reads touches on the
 * local side's turn. The selected target, _actionStep and the reachable _path are shared state:
 * every assignment to target resets the step and clears the path and range overlays, so any change
 * of selection restarts the move-or-skill flow. OnTouch branches on _actionStep, which OnMove,
 * ShowPath and OnSelectSkill set, and issues commands through the virtual *Implement methods.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GameMapHand : GameMap
{
    public delegate void Event_SelectSkill(Skill skill);

    public Event_SelectSkill onSelectSkill;
    /// <summary>
    /// Invoked by UnSelectSkill with the skill that was cleared, and only when a skill was actually
    /// selected.
    /// </summary>
    public Event_SelectSkill onUnSelectSkill;

    /// <summary>
    /// Returned by Judge; while it is true, Update stops after draining actions and ActionOnce does
    /// nothing.
    /// </summary>
    protected bool _gameOver = false;

    protected GameBattler _selectedTarget;

    [HideInInspector]
    public List<int> items;

    /// <summary>
    /// Where the local player is in choosing a command: None means picking a battler, SelectPath
    /// means the move grid is shown, and SelectTarget means a skill is armed for aiming. OnTouch
    /// branches on this value.
    /// </summary>
    protected ActionStep _actionStep = ActionStep.eAS_None;

    /// <summary>
    /// Reachable cells from aStar.BFS for the selected battler. OnTouch looks the tapped cell up
    /// here to build a move. ClearPath and the target setter null it.
    /// </summary>
    protected battle.Path _path;
    protected Skill _selectedSkill;

    protected List<battle.Position> _skillTargets;

    /// <summary>
    /// Screen position where the single touch began. ProcessInput treats the release as a tap only
    /// when it ends within client_touch_valid_length of this point.
    /// </summary>
    protected Vector2 touchStartPosition;

    /// <summary>
    /// Set by OnPlayActionEnd. The next idle Update consumes it and calls ActionOnce once.
    /// </summary>
    bool _notify_action_once = false;

    Vector3 touchStartPos;

    /// <summary>
    /// Matches groups by name against the local player's name. When no group matches it falls back
    /// to groups[0], so groups must not be empty.
    /// </summary>
    public virtual battle.Group LocalPlayerGroup {
        get {
            foreach (battle.Group g in groups)
            {
                if (g.name == GamePlayer.LocalPlayer.name)
                {
                    return g;
                }
            }
            return groups[0];
        }
    }

    /// <summary>
    /// Here this is just an alias of target; GameMapHand2 overrides it with a separate acting
    /// battler.
    /// </summary>
    public virtual GameBattler action_target
    {
        get { return target; }
        set { target = value; }
    }


    public virtual GameBattler target
    {
        get { return _selectedTarget; }
        // Any assignment, even of the same battler, resets the step to None and drops the path and
        // overlays. It calls OnDeselect on the old battler before OnSelect on the new one.
        // Assigning null hides the action panel instead.
        set 
        {
            _actionStep = ActionStep.eAS_None;
            _path = null;
            ClearPath();
            ClearRange();
            if (_selectedTarget != null)
            {
                _selectedTarget.controller.OnDeselect();
            }
            _selectedTarget = value;
            if (_selectedTarget != null)
            {
                _selectedTarget.controller.OnSelect();
            }
            else
            {
                UIPanelAction.Instance.gameObject.SetActive(false);
            }
        }

    }
    public virtual void OnExitMap()
    {
    }

    /// <summary>
    /// Rebinds every battler's controller. With global AI control, all battlers get AI. Otherwise
    /// battlers whose group is LocalPlayerGroup by reference get a new PlayerController, and the
    /// rest get AI.
    /// </summary>
    protected void UpdatePlayerController()
    {
        foreach (GameActor a in aStar._actors)
        {
            GameBattler bt = a as GameBattler;
            if (bt != null)
            {
                if (GameMap.IsAIControl)
                {
                    bt.BindAI();
                }
                else if (bt.group == LocalPlayerGroup)
                {
                    PlayerController pc = new PlayerController();
                    pc.Bind(bt);
                }
                else
                {
                    bt.BindAI();
                }
            }
        }
    }


    /// <summary>
    /// After rebinding, switching AI on during the local side's turn with no action playing makes
    /// the first ready battler of the camp the target.
    /// </summary>
    public virtual void SetAIControl(bool ai)
    {
        GameMap.IsAIControl = ai;
        UpdatePlayerController();
        if (ai && PlayCamp == LocalPlayerGroup.id 
            && !IsPlayAction())
        {
            target = SelectTarget();
        }
    }

    /// <summary>
    /// Cycles to the next living battler of the current camp after current that has not ended its
    /// action, wrapping round the actor list; does nothing outside the local side's turn.
    /// </summary>
    public void ChangeCard(GameBattler current)
    {
        if (PlayCamp != LocalPlayerGroup.id)
        {
            return;
        }
		int idx = 0;
		if (current != null)
		{
			// IndexOf returns -1 for a current that is not in the list; the scan then starts at the
			// front.
			idx = Mathf.Max(0, aStar._actors.IndexOf(current));
		}
        
		// Walks Count positions from idx with modulo wrap, so each actor is checked once. For
		// example, with 5 actors and current at index 3 it checks 3, 4, 0, 1, 2, skipping current
		// itself. If none qualifies, target stays unchanged.
		for (int i = idx; i < idx + aStar._actors.Count; i++)
		{
			GameBattler bt = aStar._actors[i%aStar._actors.Count] as GameBattler;
			if ((bt != current) && !bt.actionEnd && bt.group.id == PlayCamp && bt.hp > 0)
			{
				target = bt;
				break;
			}
		}

    }

	/// <summary>
	/// Returns the first living battler of PlayCamp that has not ended its action, scanning with
	/// wrap-around from the current target's index. Unlike ChangeCard, the current target itself
	/// qualifies. Null means the camp has no one left to act.
	/// </summary>
	protected GameBattler SelectTarget()
	{
		GameBattler current = target;
		int idx = 0;
		if (current != null)
        {
            idx = aStar._actors.IndexOf(current);
        }
		if (idx == -1)
		{
			idx = 0;
		}

		for (int i = idx; i < idx + aStar._actors.Count; i++)
		{
			GameBattler bt = aStar._actors[i%aStar._actors.Count] as GameBattler;
			if (bt.group.id == PlayCamp && !bt.actionEnd && bt.hp > 0)
			{

				return bt;
			}
		}
		return null;
	}

    /// <summary>
    /// Subclasses may override this; the base only reports _gameOver.
    /// </summary>
    public virtual bool Judge()
	{
        return _gameOver;
	}

    public override void Start()
    {
        base.Start();
        // Routes the battler panel's change-card button to ChangeCard on the current target.
        UIEventListener.Get(UIPanelBattler.Instance.BtnChangeCard.gameObject).onClick = OnClickChangeCard;
    }

    /// <summary>
    /// 输入
    /// </summary>
    protected void ProcessInput()
    {
        // Touches over a UI element are left to the UI and never reach the map.
        if (UICamera.hoveredObject != null)
        {
            return;
        }

        // Only single-finger input counts. For example, with a limit of 10 pixels, a release 3
        // pixels from the start fires OnTouch, while a 30-pixel drag does not.
        if (Input.touchCount == 1)
        {
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Ended)
            {
                if ((touchStartPosition - Input.GetTouch(0).position).magnitude < DataSet.world.client_touch_valid_length)
                {
                    OnTouch(Input.GetTouch(0).position);
                }
            }
            else
            {
                Touch touch2 = Input.GetTouch(0);
                if (touch2.phase == TouchPhase.Began)
                {
                    touchStartPosition = Input.GetTouch(0).position;
                }
            }
        }      
    }
    /// <summary>
    /// Nothing below runs while queued actions remain, so turn logic only advances between actions.
    /// </summary>
    public override void Update()
	{
        UpdateActions();
        if (actions.Count == 0)
        {
			//检验战局是否结束
			bool bJudge = Judge();
			// The action count is tested again in case Judge queued actions.
			if (bJudge || actions.Count > 0)
				return;



            // A just-finished action takes priority: ActionOnce re-picks a battler or hands over
            // the turn before any controller update.
            if (_notify_action_once)
            {
                _notify_action_once = false;
                ActionOnce();
            }
            else
            {
                // On another camp's turn, the target's controller drives it until it ends its
                // action; then ActionOnce moves on.
                if (PlayCamp != LocalPlayerGroup.id)
                {
                    if (target != null && !target.actionEnd)
                    {
                        target.controller.OnUpdate();
                    }
                    else
                    {
                        ActionOnce();
                    }
                }
                else
                {
                    // On the local turn, a selected own battler's controller still updates each
                    // frame, and touch input is read either way.
                    if (target != null && target.group.id == PlayCamp)
                    {
                        var cc = target.controller;
                        if (cc != null && !target.actionEnd)
                        {
                            target.controller.OnUpdate();
                        }
                    }
                    
                    ProcessInput();
                }
            }
        }
	}

    /// <summary>
    /// Counts battlers of group id with hp above zero. ActionOnce uses a zero count to skip
    /// defeated camps.
    /// </summary>
    private int GroupAliveBattlerCount(int id)
    {
        int count = 0;
        foreach (GameActor a in aStar._actors)
        {
            GameBattler bt = a as GameBattler;
            if (bt != null && bt.group.id == id && bt.hp > 0)
            {
                count++;
            }
        }
        return count;
    }

	/// <summary>
	/// When the target is missing or done, this selects the next ready battler of the camp. If none
	/// remains, it advances the camp id and starts that camp's turn.
	/// </summary>
	private void ActionOnce()
	{
        if (!_gameOver)
        {
			if (target == null || target.actionEnd)
			{
				target = SelectTarget();
			}

			if (target == null)
			{
				int nextCampid = PlayCamp;
				do
				{
					// Camp ids run 1..groups.Count: with 3 groups, 3 % 3 + 1 = 1 and 1 % 3 + 1 =
					// 2. Camps with no living battler are skipped, and the loop ends at the first
					// camp, possibly the current one, that has one alive.
					nextCampid = nextCampid % groups.Count + 1;
				} while (GroupAliveBattlerCount(nextCampid) == 0);
				
				ActionChangeTun(nextCampid);
			}
        }
	}
    

	/// <summary>
	/// Defers the follow-up to the next idle Update through _notify_action_once; this is skipped
	/// during video playback.
	/// </summary>
	protected override void OnPlayActionEnd(battle.Action ac)
	{
		base.OnPlayActionEnd(ac);

        if (!GameMap.IsPlayVideo)
        {
            _notify_action_once = true;
        }
	}
	
	/// <summary>
	/// Raycasts the screen point up to 1000 units and converts the hit to a grid cell. In step
	/// None, a battler on that cell becomes the target. With an own battler in None or SelectPath,
	/// tapping another battler attacks it if the current skill reaches it, or selects it otherwise,
	/// and tapping a reachable cell moves there. In SelectTarget the tap aims the skill.
	/// </summary>
	public void OnTouch(Vector2 position)
    {
        Ray ray = Camera.main.ScreenPointToRay(position);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, 1000))
        {
            int touch_x, touch_y;
            GetGridCoord(hit.point, out touch_x, out touch_y);

            //越界点击不判断
            if (!aStar.IsValidCoord(touch_x, touch_y))
            {
                return;
            }

            // Moves and attacks from the move phase are issued for this battler, the one selected
            // when the tap arrived.
            GameBattler preTarget = target;
            SetTargetPos(touch_x, touch_y);

            //没选current battler的情况下，如果点到其他的battler就选它
            if (_actionStep == ActionStep.eAS_None)
            {
                List<GameActor> actors = aStar.FindActor(touch_x, touch_y);
                foreach (GameActor go in actors)
                {
                    GameBattler bo = go as GameBattler;
                    if (bo != null)
                    {
                        target = bo;
                        return;
                    }
                }
            }

            //current是己方
            Debug.Log("action Step "+_actionStep);
            if (PlayCamp == LocalPlayerGroup.id)
            {
                //移动阶段
                if (target != null && target.group == LocalPlayerGroup
                    && (_actionStep == ActionStep.eAS_SelectPath || _actionStep == ActionStep.eAS_None))
                {
                    // In step None this is reached only when the tapped cell held no battler,
                    // because the block above returns on any battler.
                    List<GameActor> actors = aStar.FindActor(touch_x, touch_y);
                    foreach (GameActor go in actors)
                    {
                        GameBattler bo = go as GameBattler;
                        if (bo != null && bo != target)
                        {
                            //寻找move可到达的位置和攻击
                            List<GameBattler> targets = target.GetSkillTargetBattlers(touch_x, touch_y, _selectedSkill);
                            if (targets.Count > 0)
                            {
                                AttackImplement(preTarget, touch_x, touch_y, _selectedSkill);
                                return;
                            }
                            else
                            {
                                target = bo;
                                return;
                            }

                        }
                    }



                    int pick_x = touch_x;
                    int pick_y = touch_y;

                    // With client_touch_closet_move on, the pick snaps to the passable path node
                    // nearest the tapped cell.
                    if (_path != null && DataSet.world.client_touch_closet_move)
                    {
                        //离得最近的可达的点
                        GetMoveClosetOffset(hit.point.x, hit.point.z, ref pick_x, ref pick_y);
                    }

                    // The picked node must be in _path and passable, and the battler must be able
                    // to move. The parent chain is reversed into start-to-end order, so end C with
                    // parent B and grandparent A gives [A, B, C], then turned into direction
                    // steps.
                    if (_path != null && _path.GetNode(pick_x, pick_y) != null && _path.GetNode(pick_x, pick_y).pass && preTarget.can_move)
                    {
                        battle.Node end = _path.GetNode(pick_x, pick_y);
                        List<battle.Node> nodes = new List<battle.Node>();
                        while (end != null)
                        {
                            nodes.Add(end);
                            end = end.parent;
                        }
                        nodes.Reverse();
                        MoveImplement(preTarget, GameBattler.GetMoveDirList(nodes));
                        return;
                    }

                }
                else
                {

                    //选定技能之后
                    if (_actionStep == ActionStep.eAS_SelectTarget && target.skill_can_use(_selectedSkill))
                    {
                        // Aiming an armed skill: the range preview is redrawn at the possibly
                        // snapped cell, and the attack fires if any battler is hit there.
                        int pick_x = touch_x;
                        int pick_y = touch_y;

                        if (DataSet.world.client_touch_closet_skill)
                        {
                            //离得最近的可达的点
                            GetSkillClosestOffset(ref pick_x, ref pick_y);
                        }

                        ShowRange(target.GetSkillTargetList(pick_x, pick_y, _selectedSkill));

                        List<GameBattler> targets = target.GetSkillTargetBattlers(pick_x, pick_y, _selectedSkill);
                        if (targets.Count > 0)
                        {
                            AttackImplement(preTarget, pick_x, pick_y, _selectedSkill);
                            return;
                        }

                        // Distance is measured from the battler to the raw tapped cell, not the
                        // snapped one. Out of range, the skill is dropped, and a tapped other
                        // battler becomes the new target.
                        int distance = battle.BattleAStar.Distance(target.x, target.y, touch_x, touch_y);
                        if (!_selectedSkill.is_in_distance(distance))
                        {
                            UnSelectSkill();
                        }

                        List<GameActor> actors = aStar.FindActor(touch_x, touch_y);
                        foreach (GameActor go in actors)
                        {
                            GameBattler bo = go as GameBattler;
                            if (bo != null && bo != target)
                            {
                                target = bo;
                                return;
                            }
                        }
                    }
                }

            }
        }

    }
    /// <summary>
    /// Scans every passable node of _path and keeps the one whose world position, flattened to y =
    /// 0, lies nearest the centre of cell (x, y). On ties the earlier node is kept. Expects at
    /// least one passable node.
    /// </summary>
    private void GetMoveClosetOffset(float hitx,float hity,ref int x,ref int y)
    {
        Vector3 touchpos = GetPosition(x, y);
        touchpos.y = 0;
        battle.Position pickposition=null;
        battle.Node[,] nodes = _path.nodes;
        int n1 = nodes.GetLength(0);
        int n2 = nodes.GetLength(1);
        for (int i = 0; i < n1; i++)
        {
            for (int j = 0; j < n2; j++)
            {
                battle.Node a = nodes[i, j];
                if (!a.pass)
                {
                    continue;
                }
                Vector3 nodepos = GetPosition(a.x, a.y);
                nodepos.y = 0;
                battle.Position p = new battle.Position();
                p.x = a.x;
                p.y = a.y;
                if (pickposition != null)
                {
                    Vector3 otherpos = GetPosition(pickposition.x, pickposition.y);
                    otherpos.y = 0;
                    Vector3 td = otherpos - touchpos;
                    if (td.sqrMagnitude > (nodepos - touchpos).sqrMagnitude)
                    {
                        pickposition = p;
                    }
                }
                else
                {
                    pickposition = p;
                }
            }
        }
        x = pickposition.x;
        y = pickposition.y;
    }

    /// <summary>
    /// Considers cells whose Manhattan distance from the target lies within
    /// distance_min..distance_max and keeps the one nearest cell (x, y) in flattened world space.
    /// For example, min 1 and max 2 give the 12 cells around the battler, excluding its own cell.
    /// </summary>
    private void GetSkillClosestOffset(ref int x, ref int y)
    {
        Vector3 touchpos = GetPosition(x, y);
        touchpos.y = 0;

        int maxd = _selectedSkill.distance_max();
        
        battle.Position pickposition = null;

        for (int i = -maxd; i <= maxd; i++)
        {
            for (int j = -maxd; j <= maxd; j++)
            {
                int distance = Mathf.Abs(i) + Mathf.Abs(j);
                if (distance <= maxd && distance >= _selectedSkill.distance_min())
                {
                    int newx = i + target.x;
                    int newy = j + target.y;
                    
                    Vector3 nodepos = GetPosition(newx, newy);
                    nodepos.y = 0;
                    battle.Position p = new battle.Position();
                    p.x = newx;
                    p.y = newy;
                    if (pickposition != null)
                    {
                        Vector3 otherpos = GetPosition(pickposition.x, pickposition.y);
                        otherpos.y = 0;
                        Vector3 td = otherpos - touchpos;
                        if (td.sqrMagnitude > (nodepos - touchpos).sqrMagnitude)
                        {
                            pickposition = p;
                        }
                    }
                    else
                    {
                        pickposition = p;
                    }
                }
            }
        }

        x = pickposition.x;
        y = pickposition.y;

    }

    public Skill selectedSkill
    {
        get { return _selectedSkill; }
    }

    /// <summary>
    /// Returns to step None and clears the overlays. The listener is told only when a skill was
    /// actually selected.
    /// </summary>
    public void UnSelectSkill()
    {
        Skill preSkill = _selectedSkill;
        _selectedSkill = null;

        _actionStep = ActionStep.eAS_None;
        ClearPath();
        ClearRange();

        if (preSkill != null)
        {
            if (onUnSelectSkill != null)
            {
                onUnSelectSkill(preSkill);
            }
        }
    }

    /// <summary>
    /// Returns 2 when the skill fired at once, 1 when it is armed for aiming, and 0 otherwise. The
    /// skill is stored even when it cannot be used.
    /// </summary>
    public int OnSelectSkill(Skill skill)
    {
        _selectedSkill = skill;

        if (target != null && !target.actionEnd && PlayCamp == LocalPlayerGroup.id)
        {
            //可以使用该技能
            if (target.skill_can_use(skill))
            {
                //会直接选择保容的一些技能
                if (_selectedSkill.target() == Skill.TARGET.TARGET_ENERMY_HP_MIN
                    || _selectedSkill.target() == Skill.TARGET.TARGET_ENERMY_RAND
                    || _selectedSkill.target() == Skill.TARGET.TARGET_SELF)
                {
                    // The target kinds tested above need no aiming, so the attack is issued at the
                    // battler's own cell right away.
                    _actionStep = ActionStep.eAS_None;
                    ClearRange();
                    ClearPath();
                    AttackImplement(target, target.x, target.y, _selectedSkill);
                    return 2;
                }

                //显示技能作用范围
                ShowTarget(target, skill);

                // Aiming starts from the battler's own cell and snaps to the nearest in-range
                // cell, so a range preview appears before any tap.
                int pick_x = target.x;
                int pick_y = target.y;
                GetSkillClosestOffset(ref pick_x, ref pick_y);

                // For skill1 the preview and the red grid are skipped, which leaves a move grid
                // drawn by ShowPath in place.
                if (target.skill1() != _selectedSkill)
                {
                    ShowRange(target.GetSkillTargetList(pick_x, pick_y, skill));
                }

                _actionStep = ActionStep.eAS_SelectTarget;
                return 1;
            }
            else
            {
                _actionStep = ActionStep.eAS_None;
                ClearRange();
                ClearPath();
            }
        }
        return 0;
    }

    /// <summary>
    /// Enters SelectPath with a BFS over the battler's movement from its cell, replacing the range
    /// overlay with the reachable grid.
    /// </summary>
    public void OnMove()
    {
        if (target != null && target.can_move && target.group.id == PlayCamp)
        {
            ClearRange();
            _actionStep = ActionStep.eAS_SelectPath;

            _path = aStar.BFS(target.x, target.y, target.movement());
            ShowPath(_path);
        }
    }

    /// <summary>
    /// Ends the battler's action through WaitImplement, then removes the overlays.
    /// </summary>
    public void OnWait()
    {
        if (target != null && !target.actionEnd && target.group.id == PlayCamp)
        {
			WaitImplement(target);
            ClearPath();
            ClearRange();
        }
    }

    /// <summary>
    /// A battler can be sent back only after it has moved and before its action ends.
    /// </summary>
    public void OnBack()
    {
        if (target != null && !target.actionEnd && target.group.id == PlayCamp && target._moveEnd)
        {
            BackImplement(target);
        }
    }

    void OnClickChangeCard(GameObject go)
    {
        ChangeCard(target);
    }


    /// <summary>
    /// Every command in this class is issued through these virtual hooks; the base forwards
    /// straight to the battler.
    /// </summary>
    protected virtual void AttackImplement(GameBattler attacker, int x, int y, Skill skill)
    {
        attacker.Attack(x, y, skill);
    }
    protected virtual void MoveImplement(GameBattler battler, int[] path)
    {
        battler.Move(path);
    }

	protected virtual void WaitImplement(GameBattler battler)
	{
		battler.Wait();
	}

    protected virtual void BackImplement(GameBattler battler)
    {
        battler.Back();
    }
    

    #region draw
    /// <summary>
    /// Arrow pieces for a drawn path: left turn, right turn, straight and end arrow, chosen per
    /// node by ConstructNodes.
    /// </summary>
    public GameObject PrefabMeshLeft;
    public GameObject PrefabMeshRight;
    public GameObject PrefabMeshUp;
    public GameObject PrefabMeshArrow;
    GameObject ArrowRoot;
    /// <summary>
    /// Node the arrow was last built for; null when no arrow has been built.
    /// </summary>
    battle.Node last_end = null;
    GameObject arrowObject = null;
    public GameObject GirdPrefab;
    GameObject PathRoot;
    GameObject RangeRoot;

    /// <summary>
    /// Rebuilds the arrow under a fresh ArrowRoot for the path ending at end. Each node after the
    /// start gets a turn or straight piece by comparing directions to its neighbours, and the last
    /// node gets the arrow head. Returns the head, or null for paths shorter than two nodes.
    /// </summary>
    private GameObject ConstructNodes(battle.Node end)
    {
        Destroy(ArrowRoot);
        ArrowRoot = new GameObject("ArrowRoot");
        ArrowRoot.transform.parent = transform;
        ArrowRoot.transform.localPosition = Vector3.zero;
        ArrowRoot.transform.localRotation = Quaternion.identity;

        List<battle.Node> list = new List<battle.Node>();
        for (battle.Node n = end; n != null; n = n.parent)
        {
            list.Add(n);
        }
        list.Reverse();
        Debug.Log(string.Format("count {0}", list.Count));
        if (list.Count < 2)
        {
            return null;
        }
        GameObject target = null;

        battle.Node last = list[0];
        for (int i = 1; i < list.Count; ++i)
        {
            battle.Node now = list[i];
            battle.Node next = (i + 1 >= list.Count) ? null : list[i + 1];

            Vector3 v3now = GetPosition(now.x, now.y);
            Vector3 v3last = GetPosition(last.x, last.y);
            GameObject obj = null;
            if (next != null)
            {
                Vector3 v3next = GetPosition(next.x, next.y);
                // The sign of the cross product's y gives the turn side. The ±0.2 band treats
                // nearly collinear steps as straight.
                Vector3 cross = Vector3.Cross(v3next - v3now, v3now - v3last);
                if (cross.y < -0.2f)
                {
                    obj = PrefabMeshRight;
                }
                else if (cross.y > 0.2f)
                {
                    obj = PrefabMeshLeft;
                }
                else
                {
                    obj = PrefabMeshUp;
                }
            }
            else
            {
                obj = PrefabMeshArrow;
            }

            if (obj != null)
            {
                GameObject a = (GameObject)Instantiate(obj);
                a.transform.parent = ArrowRoot.transform;
                Vector3 offset = v3now;
                offset.y = offset.y + 0.05f;
                a.transform.localPosition = offset;
                // Yaw follows the step from the previous node: +x gives 90°, -x gives -90°, -y
                // gives 180°, and +y keeps the instantiated rotation. The piece is then tipped
                // -90° about x and turned a further 180°.
                if (now.x > last.x)
                {
                    a.transform.rotation = Quaternion.AngleAxis(90f, Vector3.up);
                }
                else if (now.x < last.x)
                {
                    a.transform.rotation = Quaternion.AngleAxis(-90f, Vector3.up);
                }
                else if (now.y < last.y)
                {
                    a.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
                }
                Vector3 v = a.transform.rotation.eulerAngles;
                a.transform.rotation = Quaternion.Euler(new Vector3(-90, v.y+180, v.z));
                target = a;
            }

            last = now;
        }
        return target;
    }

    /// <summary>
    /// Builds the arrow on the first call. Later calls rebuild only when the cell under nowPos
    /// differs from last_end. If the first build returns null, last_end stays null and the next
    /// call tries again.
    /// </summary>
    private void UpdateArrow(battle.Node end, Vector3 nowPos)
    {
        if (last_end == null)
        {
            arrowObject = ConstructNodes(end);
            if (arrowObject == null)
            {
                return;
            }
            last_end = end;
        }
        else
        {
            if (arrowObject == null)
            {
                return;
            }

            int x, y;
            GetGridCoord(nowPos, out x, out y);
            if (last_end.x == x && last_end.y == y)
            {
                return;
            }

            last_end = end;
            arrowObject = ConstructNodes(end);

        }
    }

    private void ClearArrow()
    {
        last_end = null;
        Destroy(ArrowRoot);
    }
    /// <summary>
    /// The node array is (2*step+1) square with the origin at [step, step]. A tile is drawn for
    /// each passable node within step Manhattan distance of that origin, so step 2 gives a 5x5
    /// array with up to 13 tiles.
    /// </summary>
    public void ShowPath(battle.Path path)
    {
        ClearPath();
        _path = path;

        PathRoot = new GameObject("PathRoot");
        PathRoot.transform.parent = transform;
        PathRoot.transform.localPosition = Vector3.zero;
        PathRoot.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < _path.step * 2 + 1; ++i)
        {
            for (int j = 0; j < _path.step * 2 + 1; ++j)
            {
                if (Mathf.Abs(i - _path.step) + Mathf.Abs(j - _path.step) <= _path.step
                    && _path.nodes[i, j].pass)
                {
                    GameObject a = (GameObject)Instantiate(GirdPrefab);
                    a.transform.parent = PathRoot.transform;
                    Vector3 offset = GetPosition(_path.nodes[i, j].x, _path.nodes[i, j].y);
                    offset.y = offset.y + 0.05f;
                    a.transform.localPosition = offset;
                    a.renderer.material.color = !_path.nodes[i, j].pass ? new Color(1, 0, 0, 0.8f) : new Color(0, 0, 1, 0.5f);
                }
            }
        }
    }

    /// <summary>
    /// For an own movable battler on the local turn, shows its move grid and, when skill1 is
    /// usable, arms it through OnSelectSkill. Afterwards it restores SelectPath, because
    /// OnSelectSkill leaves SelectTarget or None.
    /// </summary>
    public void ShowPath(GameBattler bt)
    {
        if (bt.can_move && LocalPlayerGroup==bt.group  && PlayCamp == LocalPlayerGroup.id)
        {
			_actionStep = ActionStep.eAS_SelectPath;
            
            _path = aStar.BFS(bt.x, bt.y, bt.movement());
			ShowPath(_path);

            if (bt.skill_can_use(bt.skill1()))
            {
                OnSelectSkill(bt.skill1());
                _actionStep = ActionStep.eAS_SelectPath;
            }
            
        }
    }


    /// <summary>
    /// Drops _path, the grid tiles and every battler's target flag. The yellow range overlay is
    /// separate and is cleared by ClearRange.
    /// </summary>
    public void ClearPath()
    {
        _path = null;
        if (PathRoot != null)
        {
            Destroy(PathRoot);
            PathRoot = null;
        }
        foreach (GameActor a in aStar.actors)
        {
            GameBattler bt = a as GameBattler;
            if (bt != null)
            {
                bt.hideTargetFlag();
            }

        }
    }

    /// <summary>
    /// Walks the diamond of cells within the skill's min..max distance around the battler and draws
    /// red tiles unless the skill is skill1. It flags each battler there whom target can use the
    /// skill on, passing whether that battler is friendly. The usability and enemy checks use
    /// target, not battler.
    /// </summary>
    public void ShowTarget(GameBattler battler, Skill skill)
    {

        int maxd = skill.distance_max();

        bool show_grid = skill != battler.skill1();

        if (show_grid)
        {
            ClearPath();
            PathRoot = new GameObject("PathRoot");
            PathRoot.transform.parent = transform;
            PathRoot.transform.localPosition = Vector3.zero;
            PathRoot.transform.localRotation = Quaternion.identity;
        }
        for (int i = -maxd; i <= maxd; i++)
		{
			for (int j = -maxd; j <= maxd; j++)
			{
				int newx = battler.x + i;
				int newy = battler.y + j;

				int distance = Mathf.Abs(i) + Mathf.Abs(j);
				if (distance <= skill.distance_max() && distance >= skill.distance_min())
				{
					if (show_grid)
					{
						GameObject a = (GameObject)Instantiate(GirdPrefab);
						a.transform.parent = PathRoot.transform;
						Vector3 offset = GetPosition(newx, newy);
						offset.y = offset.y + 0.05f;
						a.transform.localPosition = offset;
						a.renderer.material.color = new Color(1, 0, 0, 0.8f);
					}


					GameBattler bo = this.Find<GameBattler>(newx, newy); 
					if (bo != null && target.skill_can_use(skill, bo))
					{
                        bo.showTargetFlag(!target.IsEnemy(bo));
                    }
				}
					
			}
		}
    }

    public void ClearRange()
    {
        if (RangeRoot != null)
        {
            Destroy(RangeRoot);
            RangeRoot = null;
        }
    }

    /// <summary>
    /// Replaces the yellow area overlay, drawn 0.1 above the cells so it sits over path tiles at
    /// 0.05.
    /// </summary>
    public void ShowRange(List<battle.Position> targetList)
    {
        ClearRange();

        RangeRoot = new GameObject("RangeRoot");
        RangeRoot.transform.parent = transform;
        RangeRoot.transform.localPosition = Vector3.zero;
        RangeRoot.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < targetList.Count; ++i)
        {
            int x = targetList[i].x;
            int y = targetList[i].y;
            GameObject a = (GameObject)Instantiate(GirdPrefab);
            a.transform.parent = RangeRoot.transform;
            Vector3 offset = GetPosition(x, y);
            offset.y = offset.y + 0.1f;
            a.transform.localPosition = offset;
            a.renderer.material.color = new Color(1, 1, 0, 0.8f);
        }
    }

    /// <summary>
    /// Moves both cursor markers to the cell and shows the player marker when any actor stands
    /// there, or the plain marker otherwise.
    /// </summary>
    public void SetTargetPos(int x,int y)
    {
        bool hasBattler = aStar.FindActor(x, y).Count > 0;
        Level.Instance.targetObject.SetActive(!hasBattler);
        Level.Instance.playerTargetObject.SetActive(hasBattler);
        Level.Instance.targetObject.transform.position = GetPosition(x, y);
        Level.Instance.playerTargetObject.transform.position = GetPosition(x, y);
    }
    #endregion
    
	/// <summary>
	/// Steps of the local command flow, stored in _actionStep.
	/// </summary>
	protected enum ActionStep 
	{
		eAS_None,
		eAS_SelectPath,
		eAS_SelectTarget,
	}
    
}
