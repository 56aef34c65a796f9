using UnityEngine;

/// <summary>
/// Goods row of ShopPanel. shoptype is the shop that the buy popup (PopBuyPanel) buys from: 0-3 the
/// ShopN objects, -1 the crystal shop.
/// </summary>
public class CallGoods : MonoBehaviour {
    public static int shoptype;

    public UILabel goodsname;
    public UITexture image;
    public UILabel num;
    public UILabel price;
    public GameObject selloutmark;
    public int index;

    config_shop Goods()
    {
        return DataSet.GetShop(ShopPanel.Shop(shoptype).goods[index]);
    }

    public void GoodsInfo()
    {
        config_shop goods = Goods();
        goodsname.text = DataSet.GetItem(goods.itemId).name;
        image.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(goods.itemId).icon);
        num.text = goods.number.ToString();
        price.text = goods.diamond.ToString();
        selloutmark.SetActive(ShopPanel.Shop(shoptype).sold[index]);
    }

    void OnClick()
    {
        if (ShopPanel.Shop(shoptype).sold[index])
        {
            UIDialog.Open(DataSet.text("ui_sale_out"));
            return;
        }
        config_shop goods = Goods();
        PopBuyPanel.id = goods.itemId;
        // Shop0 sells for diamonds (cost 1), Shop1-3 for medals, vb and ub (costs 2-4).
        PopBuyPanel.costindex = shoptype + 1;
        PopBuyPanel.costmoney = goods.diamond;
        PopBuyPanel.num = goods.number;
        PopBuyPanel.indexshop = index;
        PopBuyPanel.Open();
    }
}
