using System.Collections.Generic;
using UnityEngine;

public class UIUnion : MonoBehaviour {
    public PartBarracksPanel partbarrackspanel;
    public GameUnion.MemberInfo[] members = new GameUnion.MemberInfo[0];

    /// <summary>
    /// The local player's entry in members, or null before the member list has come.
    /// </summary>
    public GameUnion.MemberInfo LocalMember
    {
        get
        {
            foreach (GameUnion.MemberInfo mi in members)
            {
                if (mi.pi.id == GamePlayer.LocalPlayer.GetID())
                    return mi;
            }
            return null;
        }
    }

    /// <summary>
    /// Every member's stationed mechs, each with its owner set.
    /// </summary>
    public List<GameUnion.MercenaryInfo> GetMercenaryList()
    {
        List<GameUnion.MercenaryInfo> result = new List<GameUnion.MercenaryInfo>();
        foreach (GameUnion.MemberInfo mi in members)
        {
            foreach (GameUnion.MercenaryInfo mc in mi.mercenary)
            {
                if (mc == null)
                    continue;
                mc.owner = mi;
                result.Add(mc);
            }
        }
        return result;
    }

    public static UIUnion Instance;

    public static UIUnion Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIUnion") as GameObject).GetComponent<UIUnion>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
