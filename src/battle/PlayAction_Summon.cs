using UnityEngine;

namespace battle
{
    /// <summary>
    /// Applies its action once in Start; the step finishes on its first frame.
    /// </summary>
    public class PlayAction_Summon : PlayAction
    {
        public PlayAction_Summon(GameMap mgr, Action ac)
            : base(mgr, ac)
        {
        }

        public override void Start()
        {
            base.Start();
            _action.Apply();
        }
    }
}
