/*
 * Carries one skill use: skill ID, user ID, target cell and per-target Damage entries, read from
 * or written to a Document.SNode by OnSerialize.
 */
using UnityEngine;
using battle;

namespace battle
{
    public class SkillResult
    {
        public int skillId;
        public long user;    // 自己
        public int x;
        public int y;
        public Damage[] damages;

        public SkillResult()
        {
            damages = new Damage[0];
        }

        public void OnSerialize(bool load, Document.SNode node)
        {
            if (load)
            {
                // On load, a missing skillId, x or y keeps its current value, while a missing user
                // becomes 0.
                skillId = node.get("skillId", skillId);
                user = node.get("user", 0L);
                x = node.get("x", x);
                y = node.get("y", y);
                var children = node.getChildren("damages");
                // Without a damages child list the existing array stays, which for a new object is
                // the empty one from the constructor.
                if (children != null)
                {
                    damages = new Damage[children.Length];
                    for (int i = 0; i < children.Length; ++i)
                    {
                        damages[i] = new Damage();
                        damages[i].OnSerialize(load, children[i]);
                    }
                }
            }
            else
            {
                node.put("skillId", skillId);
                node.put("user", user);
                node.put("x", x);
                node.put("y", y);
                var children = node.putChildren("damages", damages.Length);
                for (int i = 0; i < children.Length; ++i)
                {
                    damages[i].OnSerialize(load, children[i]);
                }
            }
        }
    }
}
