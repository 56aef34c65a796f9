using UnityEngine;

/// <summary>
/// A reward item on the battle result screens: its icon and how many were won.
/// </summary>
public class UIItem : MonoBehaviour
{
    public UITexture icon;
    public UILabel num;

    public void UpdateItem(int item_id, int count)
    {
        icon.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(item_id).icon);
        num.text = count.ToString();
    }
}
