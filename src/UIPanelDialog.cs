/*
 * Holds the battle speech box. Awake registers it as Instance and hides it, Init fills the name,
 * half-body picture and line from a battler, and Show or Hide toggle it; Init does not show the
 * box.
 */
using UnityEngine;

/// <summary>
/// The speech box of the battle: a battler's name, picture and line.
/// </summary>
public class UIPanelDialog : MonoBehaviour
{
    public static UIPanelDialog Instance;

    public UILabel nameLabel;
    public UILabel text;
    public UITexture icon;

    void Awake()
    {
        Instance = this;
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Init(GameBattler battler, string text)
    {
        nameLabel.text = battler.name();
        icon.mainTexture = ResourceManager.LoadIcon(battler.halfBody());
        this.text.text = text;
    }
}
