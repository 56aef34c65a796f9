using UnityEngine;

/// <summary>
/// Added to the factory and the warehouse: the sweep that their sweep replies belong to. dify is the
/// difficulty (0 normal, 1 elite), gateid the level id, from 1.
/// </summary>
public class ItemSweepSingle : MonoBehaviour {
    public int dify;
    public int gateid;

    public static ItemSweepSingle Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
