using UnityEngine;

namespace battle
{
    /// <summary>
    /// Skill playback for the factory preview: the same steps as PlayAction_UseSkill, without the
    /// camera focus and scene hiding.
    /// </summary>
    public class PlayAction_FactoryUseSkill : PlayAction_UseSkill
    {
        public PlayAction_FactoryUseSkill(GameMap mgr, SkillAction sa)
            : base(mgr, sa)
        {
            camera_anim_disable = true;
        }
    }
}
