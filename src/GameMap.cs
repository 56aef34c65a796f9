/*
 * Runs a turn-based battle on a square grid and is reached through the static Instance, which
 * Awake sets and OnDestroy clears. The Action methods append battle events to the actions queue,
 * or SerializeVideo loads them from a document, and UpdateActions plays them one at a time, each
 * frame, through a PlayAction built for the queue head. Actors live in aStar._actors, which the
 * search, effect and death helpers read and change. Grid cells are turned into world points with
 * heights from the terrain or a downward raycast, and OnSerialize saves and restores groups, grid
 * size, pass table and actor links.
 */
using UnityEngine;
using battle;
using System.Collections.Generic;
using System;




public abstract class GameMap : ObjectBase
{
    public enum SKILL_INDEX
    {
        SKILL1,
        SKILL2,
        SKILL3,
        SKILL4,
    }

    /// <summary>
    /// Non-null while a video is loaded; IsPlayVideo reads only this, and OnDestroy clears it.
    /// </summary>
    public static GameWorld.Msg_s2c_PlayVideoAck video;
    public static bool IsPlayVideo
    {
        get
        {
            return video != null;
        }
    }
    /// <summary>
    /// False whenever Instance is not a GameMapFB.
    /// </summary>
    public static bool IsPlayScript
    {
        get
        {
            GameMapFB fb = Instance as GameMapFB;
            return fb != null && fb.IsPlayingScript();
        }
    }

    /// <summary>
    /// Its _actors list is the live set of map actors that the searches, death handling and
    /// serialization walk.
    /// </summary>
    public battle.BattleAStar aStar = new battle.BattleAStar();

    /// <summary>
    /// A group's id is its 1-based position here, which GetGroup relies on.
    /// </summary>
    public List<battle.Group> groups;

    //不应序列化
    private List<GameBattler> corpses = new List<GameBattler>();
    [HideInInspector]
    protected List<GameActor> _corpses;


    //bg audio
    protected AudioSource _audioSource;

    /// <summary>
    /// Found once in Awake; when the scene has none, GetHeight falls back to a raycast.
    /// </summary>
    Terrain _terrain;

    [HideInInspector]
    public int PlayCamp = 0;

    [HideInInspector]
    public int Tuns = 1;

    /// <summary>
    /// Set by each Awake, so the last map to wake wins until OnDestroy sets it back to null.
    /// </summary>
    public static GameMap Instance;

    private float lastTimeScale = 1.0f;
    private bool _pause;

    /// <summary>
    /// Pausing sets the time scale to zero after storing the old scale, and resuming puts that
    /// scale back. A pause while paused keeps the scale stored by the first.
    /// </summary>
    public bool pause
    {
        get
        {
            return _pause;
        }
        set
        {
            bool paused = _pause;
            _pause = value;

            if (_pause)
            {
                if (!paused)
                {
                    lastTimeScale = Time.timeScale;
                }
                Time.timeScale = 0;
            }
            else
            {
                // Clearing pause also writes back lastTimeScale when not paused, which is 1 until
                // the first pause.
                Time.timeScale = lastTimeScale;
            }
        }
    }

    /// <summary>
    /// Acts as a FIFO queue: the head stays in the list while it plays and is removed only when its
    /// player finishes.
    /// </summary>
    public List<battle.Action> actions;
    /// <summary>
    /// Player for actions[0]; non-null means an action is mid-play.
    /// </summary>
    protected PlayAction _pa;
    public abstract void OnReturnToMainScene();


    /// <summary>
    /// The id comes from the count after Add, so the first group gets 1; colors cycle, e.g. with 4
    /// colors group 5 takes index (5-1)%4 = 0, the first color.
    /// </summary>
    public battle.Group CreateGroup(string name, string icon, int group_id)
    {
        Group g = new Group();
        g.name = name;
        g.icon = icon;
        g.group_id = group_id;
        groups.Add(g);
        g.id = groups.Count;
        g.color = DataSet.world.battle_group_colors[(g.id - 1) % DataSet.world.battle_group_colors.Length];
        return g;
    }

    /// <summary>
    /// Expects an id from 1 to groups.Count; 0 or anything past the count throws.
    /// </summary>
    public battle.Group GetGroup(int id)
    {
        return this.groups[id - 1];
    }

    /// <summary>
    /// Starts with a 16 by 16 grid and empty lists; loading through OnSerialize replaces the size
    /// and the actor list.
    /// </summary>
    public GameMap()
    {
        aStar.width = 16;
        aStar.height = 16;
        aStar._actors = new List<GameActor>();
        _corpses = new List<GameActor>();
        actions = new List<battle.Action>();
        Tuns = 1;
        groups = new List<battle.Group>();
    }

    protected static string DEFAULT_PLAYER_ICON = "17副本加战斗_我方标志";
    protected static string DEFAULT_PARTY_ICON = "17副本加战斗_友方标志";
    protected static string DEFAULT_ENEMY_ICON = "17副本加战斗_敌方标志";

    /// <summary>
    /// Static, so it outlives a map until OnDestroy clears it.
    /// </summary>
    public static List<BattleMapBuffSet> objlist = new List<BattleMapBuffSet>();

    /// <summary>
    /// Copied from Uibool.boo on each Awake.
    /// </summary>
    public static bool IsAIControl = false;

    /// <summary>
    /// Only actors that are GameBattlers are asked to cache their skill resources.
    /// </summary>
    public void CacheAllBattleSkillResource()
    {
        foreach (GameActor ac in this.aStar._actors)
        {
            GameBattler b = ac as GameBattler;
            if (b != null)
                b.CacheAllSkillResource();
        }
    }
    public virtual void Awake()
    {
        IsAIControl = Uibool.boo;
        Instance = this;
        _terrain = FindObjectOfType<Terrain>(); 
    }

    /// <summary>
    /// Empty by default; Start plays music only when a clip loads from this name.
    /// </summary>
    public virtual string GetBGS()
    {
        return string.Empty;
    }

    public void AutoUseSkill()
    {
        foreach(GameActor ac in aStar._actors)
        {
            GameBattler b = ac as GameBattler;
            if(b!=null)
            {
                b.AutoUseSkill();
            }
        }
    }


    /// <summary>
    /// Must run before PlaySound or ChangeBGS, since it fetches the AudioSource they use.
    /// </summary>
    public virtual void Start()
    {
        Input.multiTouchEnabled = true;

        _audioSource = GetComponent<AudioSource>();
        AudioClip ac = BattleResourceCache.LoadResource<AudioClip>(GetBGS());
        if(ac!=null)
        {
            _audioSource.clip = ac;
            _audioSource.loop = true;
            _audioSource.Play();
        }
        GameObject maincamera = GameObject.FindGameObjectWithTag("MainCamera");
        if (maincamera != null)
        {
            // Adds a TouchCamera only when an object tagged MainCamera exists.
            maincamera.AddComponent<TouchCamera>();
        }

        // Creates a new LevelManager and UILevel from their prefabs on every Start.
        Instantiate(BattleResourceCache.LoadResource<GameObject>("LevelManager"));
        Instantiate(BattleResourceCache.LoadResource<GameObject>("UILevel"));
    }

    /// <summary>
    /// Types without a case here, such as AddState and RemoveState, return null; Summon and Back
    /// are handed the base Action.
    /// </summary>
    protected virtual PlayAction createPlayAction(battle.Action ac)
    {
        switch ((battle.ActionType)ac.type)
        {
            case battle.ActionType.UseSkill:
                return new PlayAction_UseSkill(this, (battle.SkillAction)ac);
            case battle.ActionType.Move:
                return new PlayAction_Move(this, (battle.MoveAction)ac);
            case battle.ActionType.BattleEnd:
                return new PlayAction_BattleResult(this, (battle.BattleResultAction)ac);
            case battle.ActionType.AddTun:
                return new PlayAction_ChangeTun(this, (battle.ChangeTunAction)ac);
            case battle.ActionType.Wait:
                return new PlayAction_Wait(this, (battle.WaitAction)ac);
            case battle.ActionType.Summon:
                return new PlayAction_Summon(this, ac);
            case battle.ActionType.Back:
                return new PlayAction_Back(this, ac);
        }
        return null;
    }

    public virtual void UpdateActions()
    {
        if(_pa==null && actions.Count>0)
        {
            // If the action type has no player, createPlayAction returns null, and the action ends
            // at once.
            _pa = createPlayAction(actions[0]);

            // Called before the null check, so hooks see each action, even one that has no player.
            OnPlayActionStart(actions[0]);
            if (_pa == null)
            {
                OnPlayActionEnd(actions[0]);
                actions.RemoveAt(0);
            }
        }
        // A player made this frame gets its first Update at once; an action with no player uses up
        // the frame, so the next action starts on the following frame.
        if (_pa != null)
        {
            // True from the player means it has finished, so the head is removed and the next
            // frame starts the next action.
            if(_pa.Update())
            {
                OnPlayActionEnd(actions[0]);
                actions.RemoveAt(0);
                _pa = null;
            }
        }

    }

    /// <summary>
    /// Advances the action queue by at most one step each frame.
    /// </summary>
    public virtual void Update()
    {
        UpdateActions();
    }
    protected virtual void OnPlayActionStart(battle.Action ac)
    {

    }
    protected virtual void OnPlayActionEnd(battle.Action ac)
    {

    }

    public virtual void OnShowBattleResult(BattleResultAction action)
    {
    }

    /// <summary>
    /// Plays an effect at the battler's cell, hides it and moves it from the actor list to the
    /// corpses, so grid searches stop finding it; the attacker is not used here.
    /// </summary>
    public virtual  void OnBattlerDie(GameBattler attacker, GameBattler battler)
    { 
        PlayFx("fx_card_explosion", battler.GetID());
        battler.gameObject.SetActive(false);
        aStar._actors.Remove(battler);
        _corpses.Add(battler);
    }

    /// <summary>
    /// Returns null unless a subclass overrides it.
    /// </summary>
    public virtual GameBattler Summon(long actorId)
    {
        return null;
    }

    /// <summary>
    /// Compares lower-cased strings, so case is ignored; the first battler in list order with a
    /// match wins, and null means none.
    /// </summary>
    public GameBattler FindBattlerByAlias(string name)
    {
        foreach(GameActor ac in this.aStar._actors)
        {
            var a = ac as GameBattler;
            if(a!=null)
            {
                if (a.alise.ToLower() == name.ToLower())
                    return a;
            }
        }
        return null;
    }


    /// <summary>
    /// Looks the id up through ObjectManager rather than the actor list.
    /// </summary>
    public GameBattler FindBattler(long id)
    {
        return ObjectManager.Find<GameBattler>(id);
    }

    /// <summary>
    /// Loads the prefab from the fx/ folder and makes an unparented copy; null when the prefab is
    /// missing.
    /// </summary>
    public Transform PlayFx(string fx)
    {
        GameObject s = BattleResourceCache.LoadResource<GameObject>("fx/" + fx);
        if(s!=null)
        {
            GameObject g = (GameObject)Instantiate(s);
            return g.transform;
        }
        return null;
    }

    /// <summary>
    /// Null when no battler has the given id.
    /// </summary>
    public Transform PlayFx(string fx,long target)
    {
        GameBattler ac = FindBattler(target);
        if(ac!=null)
        {
            return PlayFx(fx, ac.x, ac.y);
        }
        return null;
    }

    /// <summary>
    /// For effects with WaitDestroyThisTimed, the static Group.id1 and Group.id2 give a user and
    /// target whose distance sets how far each board reaches. E.g. user (2,3), target (5,7): dx -3,
    /// dy -4, distance 5 - 0.5 = 4.5, so each board goes to z 4.5. The pair is cleared only then,
    /// and state_eva is cleared for every such effect.
    /// </summary>
    public Transform PlayFx(string fx, int x, int y)
    {
        Transform t = PlayFx(fx);
        if (t != null)
        {
            GameBattler _user = FindBattler(Group.id1);
            GameBattler _target = FindBattler(Group.id2);
            int num = 0;
            //处理多目标的情况
            if (t.GetComponent<WaitDestroyThisTimed>() != null)
            {
                if (_user != null && _target != null && !Group.state_eva)
                {
                    int dx = _user.x - _target.x;
                    int dy = _user.y - _target.y;
                    float distance = Mathf.Sqrt(dx * dx + dy * dy) - 0.5f;
                    num = t.GetComponent<WaitDestroyThisTimed>().board.Length;
                    for (int j = 0; j < num; j++)
                    {
                        t.GetComponent<WaitDestroyThisTimed>().board[j].transform.localPosition = new Vector3(0, 0, distance);
                    }
                    Group.id1 = 0;
                    Group.id2 = 0;
                }
                Group.state_eva = false;
            }
            // Parenting to the map before setting localPosition puts the effect half a unit above
            // the cell point.
            t.parent = transform;
            t.localPosition = GetPosition(x, y);
            t.localPosition += new Vector3(0, 0.5f, 0);
            return t;
        }
        return null;
    }

    /// <summary>
    /// A null or empty name does nothing; a name with no clip logs a warning.
    /// </summary>
    public void PlaySound(string name)
    {
        if(string.IsNullOrEmpty(name))
        {
            return;
        }
        AudioClip ac = BattleResourceCache.LoadResource<AudioClip>(name);
        if (ac != null)
        {
            // Plays over the music without replacing the clip.
            _audioSource.PlayOneShot(ac);
        }
        else
        {
            Debug.LogWarning("PlaySound " + name +"Not Found");
        }
    }

    public void RemoveActor(GameActor ac)
    {
        aStar._actors.Remove(ac);
    }

    /// <summary>
    /// A name with no clip leaves the current music playing.
    /// </summary>
    public void ChangeBGS(string name)
    {
        AudioClip ac = BattleResourceCache.LoadResource<AudioClip>(name);
        if (ac != null)
        {
            _audioSource.clip = ac;
            _audioSource.loop = true;
            _audioSource.Play();
        }
    }

    /// <summary>
    /// False between actions even when the queue is not empty.
    /// </summary>
    public bool IsPlayAction()
    {
        return _pa != null;
    }

    public void ActionAddState(GameBattler target, int stateId)
    {
    }
    public void ActionRemoveState(GameBattler target, int stateId)
    {
    }


    /// <summary>
    /// Stores the user's id, not the battler, along with both skill results.
    /// </summary>
    public virtual void ActionUseSkill(GameBattler user, SkillResult sr, SkillResult countattack)
    {
        SkillAction action = new SkillAction();
        action.user = user.GetID();
        action.attack = sr;
        action.counterattack = countattack;
        this.actions.Add(action);
    }
    public void ActionMove(GameBattler user, int[] path)
    {
        MoveAction m = new MoveAction();
        m.user = user.GetID();
        m.path = path;
        this.actions.Add(m);
    }
    public void ActionBack(GameBattler user)
    {
        BackAction action = new BackAction();
        action.user = user.GetID();
        this.actions.Add(action);
    }

    /// <summary>
    /// True when any battler in aStar.actors belongs to the group with this id.
    /// </summary>
    bool HasCampMember(int campId)
    {
        for (int i = 0; i < aStar.actors.Count; i++)
        {
            var ac = aStar.actors[i] as GameBattler;
            if (ac != null)
            {
                if (ac.group.id == campId)
                {
                    return true;
                }
            }
        }
        return false;
    }
    public virtual void ActionChangeTun(int next_camp_id)
    {
        ChangeTunAction action = new ChangeTunAction();
        action.next_tun_group_id = next_camp_id;
        this.actions.Add(action);
    }
    public void ActionWait(GameBattler user)
    {
        WaitAction action = new WaitAction();
        action.user = user.GetID();
        this.actions.Add(action);
    }
    public void ActionSummon(long[] ids)
    {
        battle.SummonAction action = new SummonAction();
        action.actors = ids;
        this.actions.Add(action);
    }

    /// <summary>
    /// An unknown type gives null, which SerializeVideo leaves out of the queue. AddState and
    /// RemoveState can be loaded here even though createPlayAction has no player for them.
    /// </summary>
    protected battle.Action LoadAction(Document.SNode node)
    { 
        // Logs the raw type, -1 when the node has none.
        Debug.Log("Load Action "+node.get("type",-1));
        int type = node.get("type", -1);
        battle.Action ac = null;
        switch((battle.ActionType)type)
        {
            case ActionType.UseSkill:
                ac = new battle.SkillAction();
                break;
            case ActionType.AddState:
                ac = new battle.AddStateAction();
                break;
            case ActionType.RemoveState:
                ac = new battle.RemoveStateAction();
                break;
            case ActionType.BattleEnd:
                ac = new BattleResultAction();
                break;
            case ActionType.Move:
                ac = new MoveAction();
                break;
            case ActionType.AddTun:
                ac = new ChangeTunAction();
                break;
            case ActionType.Wait:
                ac = new WaitAction();
                break;
            case ActionType.Summon:
                ac = new SummonAction();
                break;
            case ActionType.Back:
                ac = new BackAction();
                break;

        }
        // Fills the new action's fields from the node.
        if(ac!=null)
            ac.OnSerialize(true, node);

        return ac;
    }
    /// <summary>
    /// Loading replaces the whole queue, skipping nodes of unknown type; saving writes one child
    /// per action, in queue order.
    /// </summary>
    public void SerializeVideo(bool load, Document.SNode node)
    {
        if (load)
        {
            Document.SNode[] w = node.getChildren("actions");
            this.actions = new List<battle.Action>();
            for(int i= 0;i<w.Length;i++)
            {
                battle.Action ac = LoadAction(w[i]);
                if (ac != null)
                    this.actions.Add(ac);
            }
        }
        else
        {
            Document.SNode[] w = node.putChildren("actions", this.actions.Count);
            int j = 0; 
            foreach (var i in this.actions)
            {
                Document.SNode work = w[j++];
                i.OnSerialize(load, work);
            }
        }
    }
    protected static string PREFAB_PATH = "Prefab/";
   
    /// <summary>
    /// Cell (x, z) maps to (x - 0.5, z - 0.5), e.g. cell (1, 1) to (0.5, 0.5).
    /// </summary>
    Vector2 GetPosition2D(int x,int z)
    {
        return new Vector2(x - 0.5f, z - 0.5f);
    }
    /// <summary>
    /// The height is sampled at that same point.
    /// </summary>
    public Vector3 GetPosition(int x, int z)
    {
        Vector2 p = GetPosition2D(x, z);
        return new Vector3(p.x,GetHeight(x, z), p.y);
    }

    /// <summary>
    /// Clamps x to [-y - margin, width + y + margin], so the range widens with height; e.g. width
    /// 16, margin 2, y 3 gives [-5, 21]. z is clamped the same way against the height.
    /// </summary>
    public Vector3 Wrap(Vector3 position)
    {
        position.x = Mathf.Min(aStar.width + (position.y) + DataSet.world.client_map_wrap_scale, Mathf.Max(-(position.y) - (DataSet.world.client_map_wrap_scale), position.x));
        position.z = Mathf.Min(aStar.height + (position.y) + DataSet.world.client_map_wrap_scale, Mathf.Max(-(position.y) - (DataSet.world.client_map_wrap_scale), position.z));
        return position;
    }

    /// <summary>
    /// Clamps to 0..width-1 and 0..height-1.
    /// </summary>
    public void Wrap(ref int x, ref int y)
    {
        x = Mathf.Min(aStar.width - 1, Mathf.Max(0, x));
        y = Mathf.Min(aStar.height - 1, Mathf.Max(0, y));
    }
    /// <summary>
    /// Terrain height is used only when a Terrain exists and the world setting allows it; otherwise
    /// a ray cast down from y 100 for 1000 units hits colliders, and 2.0 is returned when nothing
    /// is hit.
    /// </summary>
    public float GetHeight(Vector2 pos)
    {
        if(_terrain!=null && DataSet.world.client_use_terrain_height)
        {
            return _terrain.SampleHeight(new Vector3(pos.x, 0, pos.y));
        }

        Ray ray = new Ray(new Vector3(pos.x, 100.0f, pos.y), Vector3.down);
        RaycastHit hitInfo;
        if (Physics.Raycast(ray, out hitInfo, 1000))
            return hitInfo.point.y;
        return 2.0f;
    }
    public float GetHeight(Vector3 pos)
    {
        return GetHeight(new Vector2(pos.x, pos.z));
    }
    public virtual float GetHeight(int x, int z)
    {
        return GetHeight(GetPosition2D(x, z));
    }


    /// <summary>
    /// Inverts GetPosition2D by truncation: world 0.5 gives cell 1; since (int) rounds toward zero,
    /// values between -1 and 0 also give 1.
    /// </summary>
    public void GetGridCoord(Vector3 worldPos, out int x, out int y)
    {
        x = (int)worldPos.x + 1;
        y = (int)worldPos.z + 1;
    }

    /// <summary>
    /// Returns the first actor in list order at the cell that is a T, or null.
    /// </summary>
    public T Find<T>(int x, int y) where T : GameActor
    {
        foreach (GameActor ac in aStar._actors)
        {
            if(ac.x == x && ac.y == y && ac as T != null)
            {
                return (T)ac;
            }
        }
        return null;
    }


    /// <summary>
    /// Returns true when newTarget should replace lastTarget as the current pick.
    /// </summary>
    public delegate bool FindCondition(GameBattler _this, GameBattler newTarget, GameBattler lastTarget);

    /// <summary>
    /// The first enemy met is taken; a later one replaces it only when strictly closer, so ties
    /// keep the earlier one in list order.
    /// </summary>
    private bool FindEnemyClosetCondition(GameBattler _this, GameBattler newTarget, GameBattler lastTarget)
    {
        if (_this.IsEnemy(newTarget))
        {
            if (lastTarget != null)
            {
                if (BattleAStar.Distance(_this, newTarget) < BattleAStar.Distance(_this, lastTarget))
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
        return false;
    }


    public GameBattler FindEnemyClosest(GameBattler battler)
    {
        return FindBattler(battler, FindEnemyClosetCondition);
    }

    /// <summary>
    /// Offers every battler, the searcher included, to the condition and returns the last one it
    /// accepted, or null.
    /// </summary>
    public GameBattler FindBattler(GameBattler battler, FindCondition c)
    {
        GameBattler newTarget = null;
        foreach (GameActor ac in aStar._actors)
        {
            GameBattler g = ac as GameBattler;
            if (g != null)
            {
                if (c(battler, g, newTarget))
                {
                    newTarget = g;
                }
            }
        }
        return newTarget;
    }

    /// <summary>
    /// Registers each actor with the serializer so the link IDs saved in OnSerialize resolve.
    /// </summary>
    public override void OnAddFileObject(Serialize s)
    {
        base.OnAddFileObject(s);

        foreach (var a in aStar.actors)
        {
            s.AddObject(a);
        }
    }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        if(load)
        {
            Document.SNode[] w = node.getChildren("groups");
            groups.Clear();
            for (int i = 0; i < w.Length; i++)
            {
                var g = new battle.Group();
                groups.Add(g);
                g.OnSerialize(load, owner, w[i]);
            }


            Tuns = node.get("Tuns", Tuns);
            // Width and height are read before the pass table, whose default size is width times
            // height.
            aStar.width = node.get("width", aStar.width);
            aStar.height = node.get("height", aStar.height);
            PlayCamp = node.get("PlayCamp", 0);
            aStar.PassTable = node.get("passtable", new int[aStar.width * aStar.height]);

            long[] actorIDS = node.get("actors", new long[0]);
            aStar._actors = new List<GameActor>();
            for (int i = 0; i < actorIDS.Length; i++)
            {
                // Actors whose link IDs do not resolve are dropped from the list.
                var a = (GameActor)owner.ResolveLinkID(actorIDS[i]);
                if (a != null)
                {
                    aStar._actors.Add(a);
                }
            }
        }
        else
        {
            Document.SNode[] w = node.putChildren("groups", groups.Count);
            for (int i = 0; i < w.Length; i++)
            {
                groups[i].OnSerialize(load, owner, w[i]);
            }


            node.put("Tuns", Tuns);
            node.put("width", aStar.width);
            node.put("height", aStar.height);
            node.put("passtable", aStar.PassTable);
            node.put("PlayCamp", PlayCamp);


            long[] actorIDS = new long[aStar._actors.Count];
            for (int i = 0; i < actorIDS.Length; i++)
            {
                actorIDS[i] = owner.SaveLinkID(aStar._actors[i]);
            }
            node.put("actors", actorIDS);
        }
    }


    /// <summary>
    /// Clears statics and resets the time scale to 1, so a pause left on does not carry into the
    /// next scene.
    /// </summary>
    public override void OnDestroy()
    {
        objlist.Clear();
        Input.multiTouchEnabled = false;
        UIButtonAction.s_groups.Clear();
        BattleResourceCache.Clear();
        Instance = null;
        video = null;
        Time.timeScale = 1.0f;
        base.OnDestroy();
    }
};
