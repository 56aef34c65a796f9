/*
 * Shows one shop at a time as rows of goods and lets the player refresh the shown shop. ShowShop
 * records the shown shop in the static CallGoods.shoptype, which the rows, the refresh button and
 * both replies reuse, so that static is the panel's current tab. Each tab change, successful buy
 * or successful refresh destroys and rebuilds every row, then redraws the refresh cost and money.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shops Shop0-Shop3 in tabs: a row of goods each, bought through PopBuyPanel, and a refresh
/// of the shown shop's goods for diamonds (GameShop.GetRefreshMoney).
/// </summary>
public class ShopPanel : MonoBehaviour {
    /// <summary>
    /// Which shop the panel shows first; set before Open.
    /// </summary>
    public static int shop012;

    public UIButton[] tabs;
    public GameObject father;
    public GameObject son;
    public UIImageButton refreshbtn;
    public UILabel refreshcost;
    public UIImageButton backbtn;
    public UILabel gold;
    public UILabel diamond;

    List<CallGoods> goodsobj = new List<CallGoods>();

    public static ShopPanel Instance;

    void Start()
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            UIEventListener.Get(tabs[i].gameObject).onClick = OnTab;
        }
        UIEventListener.Get(refreshbtn.gameObject).onClick = OnRefresh;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        ShowShop(shop012);
    }

    public static GameShop Shop(int n)
    {
        GamePlayer p = GamePlayer.LocalPlayer;
        GameShop[] shops = { p.Shop0, p.Shop1, p.Shop2, p.Shop3 };
        // n must be 0 to 3; any other value throws an index error.
        return shops[n];
    }

    void OnTab(GameObject go)
    {
        for (int i = 0; i < tabs.Length; i++)
        {
            if (go == tabs[i].gameObject)
            {
                ShowShop(i);
            }
        }
    }

    /// <summary>
    /// Rebuilds the rows of shop n; the buy popup then buys from it.
    /// </summary>
    public void ShowShop(int n)
    {
        // This is set before the rows are built because the rows and later buys read it.
        CallGoods.shoptype = n;
        for (int i = 0; i < goodsobj.Count; i++)
        {
            Destroy(goodsobj[i].gameObject);
        }
        goodsobj.Clear();
        GameShop shop = Shop(n);
        for (int i = 0; i < shop.goods.Length; i++)
        {
            CallGoods cg = NGUITools.AddChild(father, son).GetComponent<CallGoods>();
            // Two columns 300 apart, rows 120 apart.
            cg.transform.localPosition = new Vector3(-150 + i % 2 * 300, 180 - i / 2 * 120);
            // Each row reads its goods from the current shop by this index.
            cg.index = i;
            cg.gameObject.name = "Item" + DataSet.GetShop(shop.goods[i]).itemId;
            cg.GoodsInfo();
            goodsobj.Add(cg);
        }
        refreshcost.text = shop.GetRefreshMoney().ToString();
        UpdateMoney();
    }

    public void UpdateMoney()
    {
        // Gold above 1,000,000 is shown in whole units of 10,000 through the format text; for
        // example, 2,345,678 gives 234.
        gold.text = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : string.Format(DataSet.text("ui_money_w_1"), GamePlayer.LocalPlayer.gold / 10000);
        diamond.text = GamePlayer.LocalPlayer.diamond.ToString();
    }

    public void OnRefresh(GameObject go)
    {
        Engine.ShowWaitingUI();
        // The refresh targets the shop on the shown tab.
        Client.Instance.SendMessage(Shop(CallGoods.shoptype).GetID(), (int)GameShop.MsgType.eMT_c2s_RefreshShop, null);
    }

    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void OnBuyAck(Msg msg)
    {
        // The rows are rebuilt only when PopBuyPanel.Bought reports a successful purchase.
        if (PopBuyPanel.Bought(msg))
        {
            ShowShop(CallGoods.shoptype);
        }
    }

    public void OnFreshAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameShop.Msg_c2s_RefreshShopAck a = msg.BodyToObject<GameShop.Msg_c2s_RefreshShopAck>();
        // A result of 1 is success; otherwise the error key is shown.
        if (a.result == 1)
        {
            ShowShop(CallGoods.shoptype);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(a.error));
        }
    }

    public static ShopPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("ShopPanel") as GameObject).GetComponent<ShopPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
