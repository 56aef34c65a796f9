using UnityEngine;

/// <summary>
/// The loading screen of a level load: UIPanelLoading with the map's own prefab.
/// </summary>
public class UIPanelMapLoading : UIPanelLoading
{
    public static new UIPanelLoading Open()
    {
        return Open<UIPanelMapLoading>("UIPanelMapLoading");
    }
}
