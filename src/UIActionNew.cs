using UnityEngine;

/// <summary>
/// The bar over a battler's head: it follows the battler on screen and shows its hp.
/// </summary>
public class UIActionNew : MonoBehaviour
{
    public UISlider hp;
    GameBattler _battler;

    public static UIActionNew Create()
    {
        return NGUITools.AddChild(UIPanelHUD.Instance.gameObject, Level.Instance.uiactionPrefab.gameObject).GetComponent<UIActionNew>();
    }

    public void Init(GameBattler battler)
    {
        _battler = battler;
        Update();
    }

    void Update()
    {
        if (_battler == null || Camera.main == null)
        {
            return;
        }
        Vector3 pos = Camera.main.WorldToScreenPoint(_battler.transform.position + Vector3.up);
        pos.z = 0;
        transform.position = UICamera.mainCamera.ScreenToWorldPoint(pos);
        hp.value = (float)_battler.hp / _battler.maxhp();
    }
}
