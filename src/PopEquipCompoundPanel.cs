/*
 * Fills the compound recipe view for an item id from its config: the equipment's icon and name,
 * then up to three material slots. A slot whose material id is 0 is hidden. The others show the
 * material's icon and "held/needed"; for example, "3/5" when the player holds 3 and the recipe
 * needs 5.
 */
using UnityEngine;

/// <summary>
/// Recipe of one equipment: its three materials with the count held and the count needed.
/// </summary>
public class PopEquipCompoundPanel : MonoBehaviour
{
    public UITexture equipimage;
    public UILabel equipname;
    public UITexture[] itemimage;
    public UILabel[] itemnum;

    public void EquipmentInfo(int item_id)
    {
        config_item item = DataSet.GetItem(item_id);
        equipimage.mainTexture = ResourceManager.LoadIcon(item.icon);
        equipname.text = item.name;
        int[] items = { item.item1, item.item2, item.item3 };
        int[] nums = { item.num1, item.num2, item.num3 };
        for (int i = 0; i < 3; i++)
        {
            itemimage[i].gameObject.SetActive(items[i] != 0);
            itemnum[i].gameObject.SetActive(items[i] != 0);
            if (items[i] != 0)
            {
                itemimage[i].mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(items[i]).icon);
                itemnum[i].text = string.Format("{0}/{1}", GamePlayer.LocalPlayer.Package.ItemNumber(items[i]), nums[i]);
            }
        }
    }
}
