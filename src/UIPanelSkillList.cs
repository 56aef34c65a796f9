/*
 * Shows the skill buttons for the local side's selected battler and passes skill picks, back, and
 * wait commands to the map controller, which it reaches through GameMap.Instance cast to
 * GameMapHand. Setting battler unhooks the old battler's events and rebuilds the panel through
 * InitSkillList; the panel hides itself unless it is the local side's turn and the battler can
 * still act. The battler's move-end and skill-end events, plus the map's unselect callback, drive
 * automatic skill selection and the highlight frames. Each event handler checks that the sender is
 * still the current battler and unhooks itself from any other sender.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPanelSkillList : MonoBehaviour {

    public GameObject gridRoot;
    public UISkillIcon[] skillicons;

    public UIImageButton btnWait;
    public UIImageButton BackBtn;

    private GameBattler _battler;
    /// <summary>
    /// Assigning the battler detaches all three handlers from the previous battler before
    /// InitSkillList runs. InitSkillList then re-attaches only onSkillEnd and onMoveEnd, and only
    /// if the new battler passes its checks.
    /// </summary>
    public GameBattler battler
    {
        get { return _battler; }
        set
        {
            if (_battler != null)
            {
                _battler.onMoveEnd -= this.OnBattlerMoveEnd;
                _battler.onSkillEnd -= this.OnBattlerSkillEnd;
                _battler.onBackEnd -= this.OnBackEnd;
            }
            _battler = value;
            InitSkillList();
        }
    }

    /// <summary>
    /// Shows the frame only on the icon whose skill equals the map's selected skill; every other
    /// icon is cleared. Nothing changes when the map is not a GameMapHand.
    /// </summary>
    private void UpdateSkillSelectedState()
    {
        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {
            for (int i = 0; i < skillicons.Length; i++)
            {
                skillicons[i].SetShowSelectFrame(skillicons[i].skill == mp.selectedSkill);
            }
        }
    }

    /// <summary>
    /// Tries skill1, skill2 and skill3 in that order and keeps the first one for which the map
    /// reports more than zero targets. For example, if skill1 reports 0 and skill2 reports 2,
    /// skill3 is never tried. The frames are refreshed whether or not any skill matched.
    /// </summary>
    public void AutoSelectedSkill()
    {
        if (!can_show) return;
        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {

            List<Skill> lsk = new List<Skill>();
            if (_battler != null)
            {
                if (_battler.skill1() != null) lsk.Add(_battler.skill1());
                if (_battler.skill2() != null) lsk.Add(_battler.skill2());
                if (_battler.skill3() != null) lsk.Add(_battler.skill3());
            }
            for (int i = 0; i < lsk.Count; i++)
            {
                var skill = lsk[i];
                int can_attack_count = mp.OnSelectSkill(skill);
                if (can_attack_count > 0)
                {
                    UpdateSkillSelectedState();
                    return;
                }
            }
        }
        UpdateSkillSelectedState();
    }

    /// <summary>
    /// Fires when a battler finishes moving. A stale subscription from a battler that is no longer
    /// current removes itself and does nothing else.
    /// </summary>
    private void OnBattlerMoveEnd(GameBattler bt)
    {
        if (bt != _battler)
        {
            bt.onMoveEnd -= this.OnBattlerMoveEnd;
            return;
        }

        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {
            mp.ClearPath();
        }

        AutoSelectedSkill();
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, force_show alone makes this true. Otherwise the
    /// map must be a GameMapHand, no AI, video or script may be running, and the playing camp must
    /// be the local group.
    /// </summary>
    private bool can_show
    {
        get
        {
            var mp = GameMap.Instance as GameMapHand;
            return mp!=null && !GameMap.IsAIControl && !GameMap.IsPlayVideo && !GameMap.IsPlayScript && mp.PlayCamp == mp.LocalPlayerGroup.id || force_show;
        }
    }




    public static bool force_show = false;  //强制显示

    /// <summary>
    /// Only skill3 and skill2 are shown, on icons 0 and 1, so skillicons needs at least two
    /// entries. All frames start cleared.
    /// </summary>
    void InitSkillList()
    {
        GameMapHand mp = GameMap.Instance as GameMapHand;

        if (!can_show)
        {
            _battler = null;
            gameObject.SetActive(false);
            return;
        }

        if (_battler == null)
        {
            gameObject.SetActive(false);
            return;
        }

        // A battler of another side, or one that has acted, clears the battler and hides the
        // panel; no events are hooked.
        if (battler.group != mp.LocalPlayerGroup)
        {
            _battler = null;
            gameObject.SetActive(false);
            return;
        }

        if (_battler.actionEnd)
        {
            _battler = null;
            gameObject.SetActive(false);
            return;
        }

        _battler.onSkillEnd += this.OnBattlerSkillEnd;
        _battler.onMoveEnd += this.OnBattlerMoveEnd;
        gameObject.SetActive(true);

        skillicons[0].UpdateSkill(battler, battler.skill3());
        skillicons[1].UpdateSkill(battler, battler.skill2());
        for (int i = 0; i < skillicons.Length; i++)
        {
            skillicons[i].SetShowSelectFrame(false);
        }
    }

    public static UIPanelSkillList Instance;

    /// <summary>
    /// The panel starts hidden. In Unity, Start does not run until the object is first activated,
    /// so the click handlers below are wired the first time the panel is shown.
    /// </summary>
    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < skillicons.Length; i++)
        {
            UIEventListener.Get(skillicons[i].gameObject).onClick = this.OnSelectSkill;
        }

        UIEventListener.Get(btnWait.gameObject).onClick = this.OnWait;
        UIEventListener.Get(BackBtn.gameObject).onClick = this.OnBack;

        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null && !GameMap.IsPlayVideo)
        {
            mp.onUnSelectSkill = this.OnUnSelectSkill;
        }
    }

    /// <summary>
    /// Map callback for when a skill is deselected. A battler that can still move gets its path
    /// shown again; otherwise a usable skill is picked automatically.
    /// </summary>
    void OnUnSelectSkill(Skill skill)
    {
        if (!can_show) return;
        if (_battler != null && !_battler.actionEnd)
        {
            GameMapHand mp = GameMap.Instance as GameMapHand;
            if (mp != null)
            {
                if (mp.PlayCamp == mp.LocalPlayerGroup.id)
                {
                    if (_battler.can_move)
                    {
                        mp.ShowPath(_battler);
                    }
                    else
                    {
                        AutoSelectedSkill();
                    }
                    UpdateSkillSelectedState();
                }
            }
        }
    }
























    /// <summary>
    /// Completes a back action for the current battler by clearing the map's skill selection, then
    /// detaches itself so that one back request triggers it only once.
    /// </summary>
    void OnBackEnd(GameBattler bt)
    {
        if (_battler == bt)
        {
            GameMapHand mp = GameMap.Instance as GameMapHand;
            if (mp!=null)
            {
                mp.UnSelectSkill();
            }
            bt.onBackEnd -= this.OnBackEnd;
        }
    }

    /// <summary>
    /// Ignored while an action is playing. If the battler has moved, the map undoes the move and
    /// OnBackEnd runs once the battler raises onBackEnd; if not, the back action completes at once.
    /// </summary>
    void OnBack(GameObject go)
    {
        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {
            if (mp.IsPlayAction()) return;
            if(_battler._moveEnd)
			{
				mp.OnBack();
				_battler.onBackEnd += this.OnBackEnd;
			}else
			{
				OnBackEnd(_battler);
			}
        }
    }

    /// <summary>
    /// Only on the local side's turn, this sends Wait to every local battler among the map's actors
    /// that has not yet acted.
    /// </summary>
    public void OnWait(GameObject go)
    {
        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {
            if (mp.LocalPlayerGroup.id != mp.PlayCamp) return;
            foreach (var a in mp.aStar.actors)
            {
                var actor = a as GameBattler;
                if (actor != null && actor.group == mp.LocalPlayerGroup)
                {
                    if (!actor.actionEnd)
                    {
                        actor.Wait();
                    }
                }
            }
        }

    }


    /// <summary>
    /// After the current battler uses a skill, the map selection is cleared. A notification from
    /// any other battler only detaches this handler.
    /// </summary>
    void OnBattlerSkillEnd(GameBattler bt)
    {
        if (_battler != bt)
        {
            bt.onSkillEnd -= this.OnBattlerSkillEnd;
            return;
        }

        if (_battler != null)
        {
            GameMapHand mp = GameMap.Instance as GameMapHand;
            if (mp != null)
            {
                mp.UnSelectSkill();
            }
        }
    }

    /// <summary>
    /// A click is ignored while an action plays or when the icon has disable_click set. If the
    /// skill has zero targets, a "ui_cannt_use" tip appears at the battler and the selection is
    /// dropped.
    /// </summary>
    public void OnSelectSkill(GameObject go)
    {
        GameMapHand mp = GameMap.Instance as GameMapHand;
        if (mp != null)
        {
            if (mp.IsPlayAction())
                return;

			UISkillIcon ski = go.GetComponent<UISkillIcon>();
			if(ski.disable_click)return;

            int can_attack_count = mp.OnSelectSkill(ski.skill);
            if (can_attack_count == 0)
            {
                UIDamage.Create().SetTip(_battler.transform.position, DataSet.text("ui_cannt_use"));
                mp.UnSelectSkill();
            }

            UpdateSkillSelectedState();
        }
    }

    /// <summary>
    /// force_show is static, so it is reset here so that it does not carry over to the next panel
    /// instance.
    /// </summary>
    void OnDestroy()
    {
        Instance = null;
        force_show = false;
    }
}
