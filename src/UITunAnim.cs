using UnityEngine;

/// <summary>
/// The banner that names the group whose turn starts; it hides itself after showTime seconds.
/// </summary>
public class UITunAnim : MonoBehaviour
{
    public static UITunAnim Instance;

    public UILabel label;
    public float showTime = 1.5f;
    float _time;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void StartAnim(battle.Group group)
    {
        label.text = group.name;
        label.color = group.color;
        _time = showTime;
        gameObject.SetActive(true);
    }

    void Update()
    {
        _time -= Time.deltaTime;
        if (_time <= 0)
        {
            gameObject.SetActive(false);
        }
    }
}
