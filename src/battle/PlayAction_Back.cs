using UnityEngine;

namespace battle
{
    /// <summary>
    /// Applies its action once in Start; the step finishes on its first frame.
    /// </summary>
    public class PlayAction_Back : PlayAction
    {
        public PlayAction_Back(GameMap mgr, Action ac)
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
