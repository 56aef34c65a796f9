/*
 * Holds one arena battle record and moves it to and from a document node. The record covers the
 * attacker's and target's name, icon and level, the date, the rank shift, the result, the scene
 * and video references, and a check flag. OnSerialize either loads every field from the node or
 * writes every field to it, using the same twelve keys in both directions.
 */
using UnityEngine;

public class GameArenaLog : NetObject
{
    public string attackerName;
    public string attackerIcon;
    public int attackerLevel;
    public string targetName;
    public string targetIcon;
    public int targetLevel;
    public string date;
    public int rankShift;
    public bool victory;
    public string scene;
    public string video;
    public bool check;

    public override int GetClassType()
    {
        return ClassType.ClassType_GameArenaLog;
    }

    public override void OnDestroy()
    {
    }

    public override void OnSerialize(bool load, Serialize s, Document.SNode node)
    {
        // On load a missing key keeps the field's current value, except date, which falls back to
        // an empty string.
        if (load)
        {
            this.attackerName = node.get("attackerName", this.attackerName);
            this.attackerIcon = node.get("attackerIcon", this.attackerIcon);
            this.attackerLevel = node.get("attackerLevel", this.attackerLevel);
            this.targetName = node.get("targetName", this.targetName);
            this.targetIcon = node.get("targetIcon", this.targetIcon);
            this.targetLevel = node.get("targetLevel", this.targetLevel);
            this.date = node.get("date", string.Empty);
            this.victory = node.get("victory", this.victory);
            this.rankShift = node.get("rankShift", this.rankShift);
            this.video = node.get("video", this.video);
            this.scene = node.get("scene", this.scene);
            this.check = node.get("check", this.check);
        }
        else
        {
            // These keys must match the load branch exactly, or saved values will not be read
            // back.
            node.put("attackerName", this.attackerName);
            node.put("attackerIcon", this.attackerIcon);
            node.put("attackerLevel", this.attackerLevel);
            node.put("targetName", this.targetName);
            node.put("targetIcon", this.targetIcon);
            node.put("targetLevel", this.targetLevel);
            node.put("date", this.date);
            node.put("victory", this.victory);
            node.put("rankShift", this.rankShift);
            node.put("video", this.video);
            node.put("scene", this.scene);
            node.put("check", this.check);
        }
    }
}
