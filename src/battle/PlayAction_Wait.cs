/*
 * Applies its WaitAction in Start; the inherited Update then reports the step finished on the
 * first call.
 */
using UnityEngine;

namespace battle
{
    public class PlayAction_Wait : PlayAction
    {
        public PlayAction_Wait(GameMap mgr, WaitAction ac)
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
