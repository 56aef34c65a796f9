using UnityEngine;

/// <summary>
/// Loading bar shown while data downloads and tables load; it survives level loads so the
/// engine can report a level's progress on it.
/// </summary>
public class UIPanelLoading : MonoBehaviour
{
    public UISlider progress;
    public UILabel label;

    public static UIPanelLoading Instance;

    public void SetValue(float percent, string msg)
    {
        progress.value = percent;
        label.text = msg;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public static void Open()
    {
        Open<UIPanelLoading>("UIPanelLoading");
    }

    protected static UIPanelLoading Open<T>(string prefab) where T : UIPanelLoading
    {
        if (Instance == null)
        {
            GameObject go = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
            DontDestroyOnLoad(go);
            Instance = go.GetComponent<T>();
        }
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
