using UnityEngine;

/// <summary>
/// Alliance battle popup; the mercenary rows hide their hire controls while it is open.
/// </summary>
public class PopUnionFightPanel : MonoBehaviour {
    public static PopUnionFightPanel Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
