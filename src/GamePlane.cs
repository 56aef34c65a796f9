using System;
using System.Collections.Generic;

/// <summary>
/// One of the player's trade planes: the ids of the cards it carries, the seconds left on its
/// flight (flyTime, 0 when it is back) and its logs.
/// </summary>
public class GamePlane : NetObject
{
    /// <summary>
    /// A plane as another player's search shows it.
    /// </summary>
    public class PlaneInfo
    {
        public long id;
        public int flyTime;
    }

    public long[] cards = new long[0];
    public int flyTime;
    public List<GameArenaLog> logs = new List<GameArenaLog>();
    float _flyTimer;

    public override int GetClassType()
    {
        return ClassType.GamePlane;
    }

    /// <summary>
    /// Called every frame (Engine.Update): counts the flight down in real time.
    /// </summary>
    public void UpdateFlyTimer()
    {
        _flyTimer = Math.Max(0, _flyTimer - RealTime.deltaTime);
        flyTime = (int)Math.Ceiling(_flyTimer);
    }

    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        if (load)
        {
            cards = node.get("cards", cards);
            flyTime = node.get("flyTime", flyTime);
            _flyTimer = flyTime;
            long[] ids = node.get("logs", new long[0]);
            logs.Clear();
            for (int i = 0; i < ids.Length; i++)
            {
                logs.Add((GameArenaLog)owner.ResolveLinkID(ids[i]));
            }
        }
        else
        {
            node.put("cards", cards);
            node.put("flyTime", flyTime);
            long[] ids = new long[logs.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = owner.SaveLinkID(logs[i]);
            }
            node.put("logs", ids);
        }
    }
}
