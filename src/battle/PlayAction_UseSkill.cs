/*
 * Plays one skill use and its optional counterattack as a frame-driven state machine: Update
 * advances _step through a camera wait, a pre-skill pause, the effect timeline in UpdateSkill and
 * a post-skill pause, returning true once everything is done. Start prepares each skill result by
 * turning battlers to face each other, binding weapon props, showing the attack text and, for area
 * skills, hiding uninvolved battlers and the level layer. UpdateSkill fires start effects, the
 * projectile, evade poses and damage at set times. OnEndSkill undoes the hiding and UI changes
 * that Start made.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using battle;

namespace battle
{
    public class PlayAction_UseSkill : PlayAction
    {
        /// <summary>
        /// Steps run in declaration order, except that a counterattack jumps back from
        /// eStep_PostSkill to eStep_PreSkill.
        /// </summary>
        protected enum Step
        {
            eStep_CameraAnim ,   // 镜头动画
            eStep_PreSkill,  // 技能施放前停顿
            eStep_Start,     // 显示技能效果
            eStep_PostSkill, // 技能效果显示完毕停顿
            eStep_PostCameraAnim ,// 镜头返回动画
        }

        protected SkillAction _skillAction;
        protected SkillResult _skillResult;
        protected GameBattler user;
        protected Vector3 targetPos;
        /// <summary>
        /// Seconds spent in the current step; it is reset to 0 on entering eStep_Start, so every
        /// timing in UpdateSkill counts from the start of the effect step.
        /// </summary>
        protected float _simulateTime;
        protected float _skillTime;
        protected Camera _battleCamera;
        protected config_effect _testEffect;
        protected CameraControl _cameraControl;

        protected Step _step ;
        protected bool _initFailed;        // 初始化失败，不播放技能效果

        /// <summary>
        /// Chooses the far effect fx2 when the user is farther from the target cell than the
        /// skill's fx1_dist, else fx1; with fx1_dist 2, a distance of 3 picks fx2 and a distance of
        /// 2 picks fx1. A test effect overrides both. It is re-read on each access, so once
        /// _skillResult switches to the counterattack it follows that skill and its cells.
        /// </summary>
        protected config_effect effect
        {
            get
            {
                if (_testEffect != null) return _testEffect;
                int effectId = BattleAStar.Distance(_skillResult.x, _skillResult.y, user.x, user.y) > DataSet.GetSkill(_skillResult.skillId).fx1_dist ?
                    DataSet.GetSkill(_skillResult.skillId).fx2 : DataSet.GetSkill(_skillResult.skillId).fx1;
                return DataSet.GetEffect(effectId);
            }
        }
        public PlayAction_UseSkill(GameMap mgr, SkillAction sa)
            : base(mgr, sa)
        {
            _skillAction = sa;
            _step = Step.eStep_CameraAnim;
            _skillResult = _skillAction.attack;
        }
        /// <summary>
        /// Same as the other constructor but plays testFX in place of the configured effect.
        /// </summary>
        public PlayAction_UseSkill(GameMap mgr, SkillAction sa, config_effect testFX)
            : base(mgr, sa)
        {
            _skillAction = sa;
            _step = Step.eStep_CameraAnim;
            _skillResult = _skillAction.attack;
            _testEffect = testFX;
        }

        /// <summary>
        /// True when bt is the user or a damage target in the attack or, if there is one, the
        /// counterattack; area skills keep such battlers visible.
        /// </summary>
        private bool HasBattler(GameBattler bt)
        {
            if (HasBattler(_skillAction.attack, bt))
                return true;

            if (_skillAction.counterattack != null && HasBattler(_skillAction.counterattack, bt))
                return true;

            return false;
        }

        private bool HasBattler(SkillResult sr, GameBattler bt)
        {
            if (sr.user == bt.GetID())
                return true;
            foreach (var one in sr.damages)
            {
                if (one.target == bt.GetID())
                    return true;
            }
            return false;
        }

        private static string LEVEL_LAYER_NAME = "level";

        bool AOE = false;
        Color last_camera_background;
        List<GameBattler> hide_battlers = new List<GameBattler>();

        List<GameObject> weapons;

        /// <summary>
        /// Called by the base Update on the first frame and again from Update when the
        /// counterattack begins, so it resets every per-skill flag before reading the current
        /// _skillResult.
        /// </summary>
        public override void Start()
        {
            start = false;
            fly = false;
            flyEnd = false;
            hit = false;
            eva = false;
            _initFailed = false;

            var skill = DataSet.GetSkill(_skillResult.skillId);
            if (skill == null)
            {
                Debug.LogError("not skill for " + _skillResult.skillId);
                // With no skill config, Update runs OnEndSkill on the next frame and finishes the
                // action, as for a missing user.
                _initFailed = true;
                return;
            }
            user = _manager.FindBattler(_skillResult.user);
            targetPos = _manager.GetPosition(_skillResult.x, _skillResult.y);
            if (user == null)
            {
                _initFailed = true;
                Debug.LogError("_initFailed " + user);
                return;
            }

            // A missing effect sets eStep_PostSkill, but Update checks the effect before the step
            // and ends the whole action on the next frame.
            var ef = effect;
            if (ef == null)
            {
                Debug.LogError("not skill effect for " + _skillResult.skillId);
                _step = Step.eStep_PostSkill;
                return;
            }

            // Type 0 means no projectile: the fly stage counts as done already and the hit time
            // comes straight from hitTriggerTime.
            if (ef.flyTargetType == 0)
            {
                fly = true;
                flyEnd = true;
            }

            if (DataSet.world.client_camera_lock_battle)
            {
                _cameraControl = CameraControl.Instance;
            }

            // Turning the user only when the target cell differs avoids LookRotation of a zero
            // vector for self-targeted skills; targets are guarded the same way below.
            if (_skillResult.x != user.x || _skillResult.y != user.y)
            {
                user.transform.localRotation = Quaternion.LookRotation(targetPos - user.transform.localPosition);
            }
            // target look at user
            for (int i = 0; i < _skillResult.damages.Length; ++i)
            {
                var targetActor = _manager.FindBattler(_skillResult.damages[i].target);
                if (user.transform.localPosition != targetActor.transform.localPosition)
                    targetActor.transform.localRotation = Quaternion.LookRotation(user.transform.localPosition - targetActor.transform.localPosition);
            }
            BindWeapon();
            GameMapFB fb = _manager as GameMapFB;
            // The skill text is skipped while a GameMapFB map is running a script.
            bool playAttackText = fb == null || !fb.IsPlayingScript();
            if (playAttackText)
            {
                if (UIPanelDialog.Instance != null
                    && skill.text != null && skill.text.Length > 0)
                {
                    UIPanelDialog.Instance.Show();
                    UIPanelDialog.Instance.Init(user, skill.text);
                }
            }
            _manager.PlaySound(skill.sound);

            // Camera focus and scene hiding run for the attack only, so what the attack hid stays
            // hidden through the counterattack until OnEndSkill.
            if (_skillResult != _skillAction.counterattack && !camera_anim_disable)
            {
                // 隐藏所有不是范围技能目标的场景物件
                if (_cameraControl != null)
                    _cameraControl.targetActor = user;
                if (!string.IsNullOrEmpty(ef.cameraAnim) && _skillAction.attack == _skillResult)
                {
                    // The camera moves to the midpoint between the user and the target cell.
                    var center = Vector3.Lerp(user.transform.position, targetPos, 0.5f);
                    if (_cameraControl != null)
                        _cameraControl.StartMoveTarget(center);
                }
                // With scene hiding enabled, area skills hide every battler not in either result,
                // drop the level layer from the main camera's culling mask, black out the
                // background and hide the HUD; OnEndSkill restores each of these from the saved
                // background colour and list.
                if (skill.aoe == 1 && DataSet.world.client_skill_hide_scene)
                {
                    AOE = true;
                    foreach (GameBattler one in _manager.aStar.actors)
                    {
                        if (!HasBattler(one))
                        {
                            one.gameObject.SetActive(false);
                            hide_battlers.Add(one);
                        }
                    }
                    // 隐藏场景层
                    int levelLayerMask = 1 << UnityEngine.LayerMask.NameToLayer(LEVEL_LAYER_NAME);
                    UnityEngine.Camera.main.cullingMask &= ~levelLayerMask;
                    last_camera_background = UnityEngine.Camera.main.backgroundColor;
                    UnityEngine.Camera.main.backgroundColor = Color.black;
                    UIPanelHUD.Instance.gameObject.SetActive(false);
                    Debug.Log("Hide Objects");
                }
            }
            // Example: flyTriggerTime 0.5, a distance of 10 and flySpeed 20 give a hit at 0.5 + 10
            // / 20 = 1.0 s into the effect step; with hitInterval 0.3 the step ends at 1.3 s.
            hitStartTime = ef.flyTargetType == 0 ? ef.hitTriggerTime : ef.flyTriggerTime + (targetPos - user.transform.position).magnitude / ef.flySpeed;
            hitEndTime = ef.hitInterval + hitStartTime;
            if (Level.Instance != null)
            {
                // The level object stays inactive until OnEndSkill.
                Level.Instance.gameObject.SetActive(false);
            }

            if (skill.aoe == 1)
            {
                var fx = _manager.PlayFx(DataSet.world.client_battle_aoe_start_fx, user.GetID());
                if (fx != null)
                {
                    fx.parent = user.transform;
                    fx.localPosition = new Vector3(0, 0.5f, 0);
                    fx.localRotation = Quaternion.identity;
                }
            }
        }

        /// <summary>
        /// Weapon props are parented to named skeleton bones of the user and kept in weapons until
        /// ReleaseWeapon; if the first prefab fails to load, the method returns before trying the
        /// second.
        /// </summary>
        private void BindWeapon()
        {
            weapons = new List<GameObject>();

            // 绑定武器
            if (!string.IsNullOrEmpty(effect.weapon1))
            {
                Transform actor = Util.FindSkeletonInChildren(user.transform, effect.skeleton1);
                if (actor != null)
                {
                    GameObject prefab = Resources.Load<GameObject>(effect.weapon1);
                    if (prefab == null)
                    {
                        UnityEngine.Debug.Log("BindWeapon Failed " + effect.weapon1);
                        return;
                    }
                    GameObject clone = (GameObject)GameObject.Instantiate(prefab);
                    clone.transform.parent = actor;
                    clone.transform.localPosition = Vector3.zero;
                    clone.transform.localRotation = prefab.transform.localRotation;
                    weapons.Add(clone);
                }
            }
            if (!string.IsNullOrEmpty(effect.weapon2))
            {
                Transform actor = Util.FindSkeletonInChildren(user.transform, effect.skeleton2);
                if (actor != null)
                {
                    GameObject prefab = Resources.Load<GameObject>(effect.weapon2);
                    if (prefab == null)
                    {
                        UnityEngine.Debug.Log("BindWeapon Failed " + effect.weapon2);
                        return;
                    }
                    GameObject clone = (GameObject)GameObject.Instantiate(prefab);
                    clone.transform.parent = actor;
                    clone.transform.localPosition = Vector3.zero;
                    clone.transform.localRotation = prefab.transform.localRotation;
                    weapons.Add(clone);
                }
            }
        }

        /// <summary>
        /// Runs in eStep_PostSkill, before a counterattack's Start rebuilds the list through
        /// BindWeapon.
        /// </summary>
        private void ReleaseWeapon()
        {
            for (int i = 0; i < weapons.Count; ++i)
            {
                GameObject.Destroy(weapons[i]);
            }
            weapons.Clear();
        }

        /// <summary>
        /// Called by the Flyer when the projectile arrives, or at once when no projectile could be
        /// spawned; the explosion sits half a unit above the target cell.
        /// </summary>
        void OnFlyEnd()
        {
            flyEnd = true;
            var fx = _manager.PlayFx(effect.flyExplosionFx);
            if (fx != null)
            {
                fx.position = targetPos + new Vector3(0, 0.5f, 0);
            }
        }



        protected bool start;
        protected bool fly;
        protected bool hit;
        protected bool flyEnd;
        protected bool eva;
        protected float hitStartTime;
        protected float hitEndTime;
        protected bool camera_anim_disable;

        /// <summary>
        /// Called every frame of eStep_Start; each stage fires once, guarded by its flag, when
        /// _simulateTime passes its threshold.
        /// </summary>
        public void UpdateSkill()
        {
            var ef = effect;
            if (!start)
            {
                start = true;


                // The user, the first target and that target's evade flag are stored in Group's
                // static fields before the start effects play.
                Group.id1 = user.GetID();
                if (_skillResult.damages.Length > 0)
                {
                    Group.id2 = _skillResult.damages[0].target;
                    Group.state_eva = _skillResult.damages[0].flag == DamageType.Eva;
                }
                var fx = _manager.PlayFx(ef.startSelfFx, user.GetID());
                user.ActionAnimation(ef.startSelfAnim);

                if (fx != null)
                {
                    fx.parent = user.transform;
                    fx.localPosition = new Vector3(0, 0.5f, 0);
                    fx.localRotation = Quaternion.identity;
                }
                foreach (var one in _skillResult.damages)
                {
                    var fx2 = _manager.PlayFx(ef.startTargetFx, one.target);
                    GameBattler target = _manager.FindBattler(one.target);
                    target.ActionAnimation(ef.startTargetAnim);
                    if (fx2 != null)
                    {
                        fx2.parent = target.transform;
                        fx2.localPosition = new Vector3(0, 0.5f, 0);
                        fx2.localRotation = Quaternion.identity;
                    }
                }
                _manager.PlaySound(ef.startSound);
            }

            // When flyTargetType is 0, Start has already set fly, so this stage is skipped.
            if (!fly && _simulateTime > ef.flyTriggerTime)
            {
                fly = true;
                var fx = _manager.PlayFx(ef.flyFx, user.GetID());
                if (fx != null)
                {
                    Flyer flyer = fx.gameObject.AddComponent<Flyer>();
                    if (flyer != null)
                        flyer.InitStart(_manager, _manager.GetPosition(user.x, user.y), targetPos, ef, OnFlyEnd);
                    else
                        OnFlyEnd();
                }
                else
                {
                    OnFlyEnd();
                }
            }

            // Evading targets switch into their evade state 0.35 s before the hit, so the pose is
            // in place when damage lands; it is cleared when the effect step ends.
            if (!eva && _simulateTime > hitStartTime - 0.35f)
            {
                eva = true;
                foreach (var one in _skillResult.damages)
                {
                    GameBattler target = _manager.FindBattler(one.target);
                    if (one.flag == DamageType.Eva)
                    {
                        target.SetEvaState(true);
                    }
                }
            }

            // 伤害判定
            if (!hit && _simulateTime > hitStartTime)
            {
                hit = true;
                config_skill skillConfig = DataSet.GetSkill(_skillResult.skillId);
                // ApplySkill runs once per result, before any damage number is shown.
                GameBattler.ApplySkill(_skillResult, _skillResult == _skillAction.counterattack);
                List<GameBattler> actorList = new List<GameBattler>();
                foreach (var one in _skillResult.damages)
                {
                    GameBattler target = _manager.FindBattler(one.target);
                    if (target == null)
                        continue;

                    // 战斗飘字
                    if (Camera.main != null)
                    {
                        // A damage number is shown for every entry, even repeats of one target,
                        // but the hit effect, sound and animation below play only once per target
                        // because of actorList.
                        UIDamage ui = UIDamage.Create();
                        if (ui != null)
                        {
                            ui.SetDamage(target, one);
                        }
                    }

                    if (actorList.Contains(target))
                    {
                        continue;
                    }
                    actorList.Add(target);
                    if (one.flag != DamageType.Eva)
                    {
                        var fx = _manager.PlayFx(ef.hitFx, one.target);
                        if (fx != null)
                        {
                            fx.localRotation = Quaternion.LookRotation(target.transform.localPosition - user.transform.localPosition);
                        }
                        _manager.PlaySound(ef.hitSound);
                    }
                    if (one.flag == DamageType.Damage || one.flag == DamageType.Critical)
                    {
                        target.ActionAnimation(ef.hitAnim);
                        // The camera shakes only for a critical hit from an area skill that leaves
                        // the target alive.
                        if (one.flag == DamageType.Critical && _cameraControl != null
                            && one.hp > 0 && skillConfig.aoe == 1)
                        {
                            _cameraControl.Shake();
                        }
                    }
                }
            }

            // This is checked in the same call as the hit, so with hitInterval 0 the step ends on
            // the frame the damage applies.
            if (hit && _simulateTime >= hitEndTime)
            {
                _step = Step.eStep_PostSkill;
                _simulateTime = 0;
                foreach (var one in _skillResult.damages)
                {
                    GameBattler target = _manager.FindBattler(one.target);
                    if (one.flag == DamageType.Eva)
                    {
                        target.SetEvaState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Restores what Start changed; it runs when the action ends, after the counterattack if
        /// there is one, or when setup fails or the effect is missing.
        /// </summary>
        void OnEndSkill()
        {
            GameMapFB fb = _manager as GameMapFB;
            // 隐藏文字
            bool playAttackText = fb == null || !fb.IsPlayingScript();
            if (playAttackText)
            {
                if (UIPanelDialog.Instance != null)
                {
                    UIPanelDialog.Instance.Hide();
                }
            }

            if (_battleCamera != null)
            {
                _battleCamera.transform.parent = null;
                if (_cameraControl != null)
                    _cameraControl.enabled = true;
            }

            if (AOE)
            {
                foreach (var one in hide_battlers)
                {
                    // Battlers hidden during the skill come back only if they still have hp.
                    if (one.hp > 0)
                        one.gameObject.SetActive(true);
                }
                hide_battlers.Clear();
                int levelLayerMask = 1 << UnityEngine.LayerMask.NameToLayer(LEVEL_LAYER_NAME);
                UnityEngine.Camera.main.cullingMask |= levelLayerMask;
                UnityEngine.Camera.main.backgroundColor = last_camera_background;
                UIPanelHUD.Instance.gameObject.SetActive(true);
                Debug.Log("Show Objects");
            }
            if (Level.Instance != null)
            {
                Level.Instance.gameObject.SetActive(true);
            }
        }

        public override bool Update()
        {
            // On the first call this runs Start.
            base.Update();
            if (_initFailed)
            {
                OnEndSkill();
                return true;
            }
            _simulateTime += Time.deltaTime;

            var effect = this.effect;
            if (effect == null)
            {
                // A counterattack with no effect still restores what the attack hid.
                OnEndSkill();
                return true;
            }
            // Returns false while the action is still playing and true once it is finished.
            switch (_step)
            {
                case Step.eStep_CameraAnim:
                    // The camera step ends after one second, or at once when no battle camera is
                    // set.
                    if (_simulateTime > 1f || _battleCamera == null)
                    {
                        _step = Step.eStep_PreSkill;
						_simulateTime = 0;
                    }
                    break;
                case Step.eStep_PreSkill:
                    if (_simulateTime > effect.preSkillInterval)
                    {
                        _step = Step.eStep_Start;
                        _simulateTime = 0;
                    }
                    break;
                case Step.eStep_Start:
                    UpdateSkill();
                    break;
                case Step.eStep_PostSkill:
                    if (_simulateTime > effect.postSkillInterval)
                    {
                        ReleaseWeapon();
                        foreach (var one in _skillResult.damages)
                        {
                            GameBattler target = _manager.FindBattler(one.target);
                            if (target != null)
                            {
                                // Targets left at 0 hp are reported to the map with the current
                                // user as the killer.
                                if (target.hp == 0)
                                {
                                    _manager.OnBattlerDie(user, target);
                                }
                            }
                        }

                        // A counterattack with a nonzero skillId runs after the attack: the result
                        // is swapped, Start prepares it, and the action continues from
                        // eStep_PreSkill.
                        if (_skillAction.attack == _skillResult && _skillAction.counterattack != null && _skillAction.counterattack.skillId != 0)
                        {
                            _step = Step.eStep_PreSkill;
                            _skillResult = _skillAction.counterattack;
                            Start();
                            return false;
                        }
                        // After OnEndSkill the next Update reaches eStep_PostCameraAnim and
                        // returns true.
                        OnEndSkill();
                        _step = Step.eStep_PostCameraAnim;
                        _simulateTime = 0;
                        return false;
                    }
                    break;
                case Step.eStep_PostCameraAnim:
                    return true;
            }
            return false ;
        }
    }
}
