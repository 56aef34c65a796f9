using UnityEngine;

namespace battle
{
    /// <summary>
    /// A side in a battle. id is 1-based and follows creation order (GameMap.CreateGroup); group_id
    /// tells allies from enemies. The static fields carry the attacker, the first target and its
    /// evade flag from PlayAction_UseSkill to GameMap.PlayFx.
    /// </summary>
    public class Group
    {
        public static long id1;
        public static long id2;
        public static bool state_eva;

        public int id;
        public int group_id;
        public string name;
        public string icon;
        public Color color;

        /// <summary>
        /// The colour is not saved: it is picked again from battle_group_colors by id, as
        /// CreateGroup picks it.
        /// </summary>
        public void OnSerialize(bool load, Serialize owner, Document.SNode node)
        {
            if (load)
            {
                id = node.get("id", id);
                group_id = node.get("group_id", group_id);
                name = node.get("name", string.Empty);
                icon = node.get("icon", string.Empty);
                color = DataSet.world.battle_group_colors[(id - 1) % DataSet.world.battle_group_colors.Length];
            }
            else
            {
                node.put("id", id);
                node.put("group_id", group_id);
                node.put("name", name);
                node.put("icon", icon);
            }
        }
    }
}
