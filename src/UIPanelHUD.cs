using UnityEngine;

/// <summary>
/// The battle HUD panel; battler bars and target flags are put under it.
/// </summary>
public class UIPanelHUD : MonoBehaviour
{
    public static UIPanelHUD Instance;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
