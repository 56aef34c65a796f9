/*
 * Each cell in the Shop5 goods grid works from the shop entry at position index. DiamGoodsInfo
 * fills the icon, count and diamond cost from that entry. A click copies the same entry into
 * PopBuyPanel's static fields and opens the popup.
 */
using UnityEngine;

public class DiamGoods : MonoBehaviour
{
    public UITexture image;//物品图标
    public UILabel num;//物品个数
    public UILabel cost;//物品花费

    /// <summary>
    /// index is the position in Shop5.goods and also becomes the buy request's index.
    /// </summary>
    public int index;
	void Start () 
    {
	}
	
	void Update () 
    {
	}

    public void DiamGoodsInfo()
    {
        //Icon
        image.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index])
            .itemId).icon);
        num.text = string.Format("{0}",DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index]).number);
        //Cost
        cost.text = DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index]).diamond.ToString();
    }

    void OnClick()
    {
        PopBuyPanel.id = DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index]).itemId;
        // costindex 5 selects element 5 of PopBuyPanel's costtype and cost arrays, so both need at
        // least six entries.
        PopBuyPanel.costindex = 5;
        PopBuyPanel.costmoney = DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index]).diamond;
        PopBuyPanel.num = DataSet.GetShop((GamePlayer.LocalPlayer.Shop5.goods)[index]).number;
        // shoptype -1 matches none of PopBuyPanel.OnBuy's numbered branches. The request therefore
        // goes to Shop4 while the VIP shop panel is open, else to Shop5 while the diamond shop
        // panel is open.
        CallGoods.shoptype = -1;
        PopBuyPanel.indexshop = index;
        PopBuyPanel.Open();
    }
}
