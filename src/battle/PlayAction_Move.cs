using System.Collections.Generic;
using UnityEngine;

namespace battle
{
    /// <summary>
    /// Walks the battler cell by cell along the path, then applies the move, which sets its new
    /// cell and facing and tells the move listeners.
    /// </summary>
    public class PlayAction_Move : PlayAction
    {
        // Cells walked per second.
        static float SPEED = 5f;

        MoveAction _moveAction;
        GameBattler _user;
        List<Node> _nodes;
        float _time;

        public PlayAction_Move(GameMap mgr, MoveAction ac)
            : base(mgr, ac)
        {
            _moveAction = ac;
        }

        public override void Start()
        {
            base.Start();
            _user = _manager.FindBattler(_action.user);
            _nodes = _user.GetPathList(_moveAction.path);
            _user.ActionAnimation("move");
        }

        public override bool Update()
        {
            base.Update();
            _time += Time.deltaTime * SPEED;
            int i = (int)_time;
            if (i + 1 < _nodes.Count)
            {
                Vector3 pos1 = _manager.GetPosition(_nodes[i].x, _nodes[i].y);
                Vector3 pos2 = _manager.GetPosition(_nodes[i + 1].x, _nodes[i + 1].y);
                _user.transform.localPosition = Vector3.Lerp(pos1, pos2, _time - i);
                pos1.y = pos2.y = 0;
                _user.transform.localRotation = Quaternion.LookRotation(pos2 - pos1, Vector3.up);
                return false;
            }
            _user.ActionAnimation("idle");
            _action.Apply();
            return true;
        }
    }
}
