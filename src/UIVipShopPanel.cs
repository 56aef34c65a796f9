/*
 * Lists the local player's Shop4 goods as CallVipGoods rows, cloned from the son template under
 * father, and shows the player's diamonds. Start builds the rows. OnBuyAck rebuilds them whenever
 * PopBuyPanel.Bought returns true for the message, so the sold counts and the diamonds refresh.
 * Open returns the live instance or creates one under the UI root. Close destroys that instance,
 * and OnBack closes the panel and opens MainTable.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The VIP shop (Shop4): its goods as CallVipGoods rows, bought for diamonds through PopBuyPanel.
/// </summary>
public class UIVipShopPanel : MonoBehaviour {
    public GameObject father;
    public GameObject son;
    public UIImageButton backbtn;
    public UILabel diamond;

    List<CallVipGoods> goodsobj = new List<CallVipGoods>();

    public static UIVipShopPanel Instance;

    void Start()
    {
        // PopBuyPanel sends to the VIP shop only when no other shop type is chosen.
        CallGoods.shoptype = 0;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        CreateGoods();
    }

    public void CreateGoods()
    {
        // The old rows are destroyed and the list is emptied first, so a rebuild never stacks new
        // rows on top of old ones.
        for (int i = 0; i < goodsobj.Count; i++)
        {
            Destroy(goodsobj[i].gameObject);
        }
        goodsobj.Clear();
        GameShop shop = GamePlayer.LocalPlayer.Shop4;
        for (int i = 0; i < shop.goods.Length; i++)
        {
            config_shop goods = DataSet.GetShop(shop.goods[i]);
            config_item item = DataSet.GetItem(goods.itemId);
            CallVipGoods cg = NGUITools.AddChild(father, son).GetComponent<CallVipGoods>();
            // Two columns 300 apart, rows 120 apart.
            cg.transform.localPosition = new Vector3(-150 + i % 2 * 300, 180 - i / 2 * 120);
            // Slot i is also the index into shop.sold. By the layout above, slot 3 sits at column
            // 3 % 2 = 1 and row 3 / 2 = 1, which gives x = 150 and y = 60.
            cg.index = i;
            cg.gameObject.name = "Item" + goods.itemId;
            cg.GoodsInfo(item.name, item.description, item.icon, goods.diamond, shop.sold[i], goods.number, 0);
            goodsobj.Add(cg);
        }
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void OnBuyAck(Msg msg)
    {
        if (PopBuyPanel.Bought(msg))
        {
            CreateGoods();
        }
    }

    public static UIVipShopPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIVipShopPanel") as GameObject).GetComponent<UIVipShopPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
