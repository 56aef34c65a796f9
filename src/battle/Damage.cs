/*
 * Holds one hit's effect on a target and reads or writes it by key through a Document.SNode. On
 * load, each missing key keeps the field's current value, and statePlus is rebuilt as a new list,
 * empty when absent.
 */
using UnityEngine;
using battle;
using System.Collections.Generic;


namespace battle
{
    public class Damage
    {

        /// <summary>
        /// Keeps statePlus non-null from construction on.
        /// </summary>
        public Damage()
        {
            statePlus = new List<int>();
        }

        public void OnSerialize(bool load, Document.SNode node)
        {
            if(load)
            {
                target = node.get("target", target);
                // The flag is stored as an int and cast back to DamageType.
                flag = (DamageType)node.get("flag", (int)flag);
                hp = node.get("hp", hp);
                absorb = node.get("absorb", absorb);
                en = node.get("en", en);
                sp = node.get("sp", sp);
                rage = node.get("rage", rage);
                statePlus = new List<int>();
                statePlus.AddRange(node.get("statePlus", new int[0]));
            }
            else
            {
                node.put("target", target);
                node.put("flag", (int)flag);
                node.put("hp", hp);
                node.put("absorb", absorb);
                node.put("sp", sp);
                node.put("en", en);
                node.put("rage", rage);
                node.put("statePlus", statePlus.ToArray());
            }
        }
        public long target;
        public DamageType flag;
        public int hp;
        public int absorb;
        public int en;
        public int sp;
        public int rage;
        public List<int> statePlus;
    };
}
