using UnityEngine;

namespace battle
{
    /// <summary>
    /// Applies its action once in Start; the step finishes on its first frame.
    /// </summary>
    public class PlayAction_ChangeTun : PlayAction
    {
        public PlayAction_ChangeTun(GameMap mgr, ChangeTunAction ac)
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
