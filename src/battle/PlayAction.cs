/*
 * Base for battle playback steps. Update calls Start on its first call only and returns true,
 * meaning the step is finished; subclasses override it to run longer.
 */
using UnityEngine;
using System;
using battle;

namespace battle
{
    public abstract class PlayAction
    {
        private bool _start;
        protected GameMap _manager;
        protected Action _action;

        public PlayAction(GameMap mgr, Action ac)
        {
            _manager = mgr;
            _action = ac;
        }

        public virtual bool Update()
        {
            if (!_start)
            {
                Start();
                _start = true;
            }
            return true;
        }

        public virtual void Start()
        {
        }
    }
}
