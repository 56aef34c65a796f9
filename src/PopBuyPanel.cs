/*
 * The buy popup is driven by static fields (id, indexshop, costindex, costmoney, num) that callers
 * set before Open. Start fills the icon, name, owned count, description and the cost slot picked
 * by costindex. The buy button checks funds, shows the waiting UI and sends a buy request. That
 * request goes to one of the player's shops, chosen from CallGoods.shoptype and the shop panels
 * currently open. Bought handles the reply, and Close zeroes every static field.
 */
using UnityEngine;

public class PopBuyPanel : MonoBehaviour
{

    public UIImageButton btnback;
    public UIImageButton btnbuy;
    public UITexture image;
    public UILabel eqname;
    public UILabel eqnum;
    public GameObject[] atrbtobj;
    public UILabel[] attribute;
    public UILabel eqdescription;
    public UISprite[] costtype;
    public UILabel[] cost;

    /// <summary>
    /// The static fields are these: id is the item id, indexshop becomes the request's index,
    /// costindex picks the currency slot, and costmoney and num are price and quantity. They
    /// persist across openings until Close resets them.
    /// </summary>
    public static int id;
    public static int indexshop;
    public static int costindex;
    public static int costmoney;
    public static int num;


    public static PopBuyPanel Instance = null;
    void Start()
    {
        InfoInit();
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
        UIEventListener.Get(btnbuy.gameObject).onClick = OnBuy;
    }

    void Update()
    {
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// This is a dialog callback that compares the pressed button's label with the localized texts.
    /// On confirm it closes this popup and opens BuyAttentionPanel with type 0.
    /// </summary>
    public void GoToBuyGold(string name)
    {
        if (name == DataSet.text("ui_ok"))
        {
            Close();
            BuyAttentionPanel.type = 0;
            BuyAttentionPanel.Open();
        }
        if (name == DataSet.text("ui_cancel"))
        {
            return;
        }
    }

    public void GoToBuyDiamond(string name)
    {
        if (name == DataSet.text("ui_ok"))
        {
            // On confirm the popup closes itself, the shop panel and the VIP shop panel before
            // opening the top-up panel.
            Close();
            ShopPanel.Close();
            UIVipShopPanel.Close();
            TopUpPanel.Open();
        }
        if (name == DataSet.text("ui_cancel"))
        {
            return;
        }
    }

    public void OnBuy(GameObject go)
    {
        // For shoptype 0, costindex 1 is checked against diamonds and costindex 0 against gold.
        // With costmoney 500 and 300 diamonds, the diamond dialog opens and nothing is sent.
        if(CallGoods.shoptype == 0 && costindex == 1 && costmoney > GamePlayer.LocalPlayer.diamond)
        {
            UIDialog.Open(DataSet.text("ui_nls_less_q"), new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, GoToBuyDiamond);
            return;
        }
        if (CallGoods.shoptype == 0 && costindex == 0 && costmoney > GamePlayer.LocalPlayer.gold)
        {

            UIDialog.Open(DataSet.text("ui_jb_less_q"), new string[] { DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, GoToBuyGold);
            return;
        }
        // This check applies whenever the diamond shop panel is open, whatever shoptype is, and
        // only shows a notice.
        if (DiamondShopPanel.Instance != null && costmoney > GamePlayer.LocalPlayer.kn)
        {
            UIDialog.Open(DataSet.text("ui_kn_less"), null, null);
            return;
        }
        // The waiting UI shown here is hidden again in Bought.
        Engine.ShowWaitingUI();
        GameShop.Msg_c2s_BuyItem msg = new GameShop.Msg_c2s_BuyItem();
        msg.index = indexshop;
        // Branch order matters. shoptype 0 reaches Shop0 only while the VIP shop panel is closed;
        // otherwise it falls through to Shop4. Shop5 is reached only when no earlier branch
        // matches and the diamond shop panel is open.
        if (CallGoods.shoptype == 0 && UIVipShopPanel.Instance == null)
        {
            
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop0.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
        }
        else if (CallGoods.shoptype == 1)
        {
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop1.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
        }
        else if(CallGoods.shoptype == 2)
        {
            Commom.Debug(string.Format("商场3", new object[] { }));
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop2.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
        }  
		else if (CallGoods.shoptype == 3)
		{
			Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop3.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
		}
        else if (UIVipShopPanel.Instance != null)
        {
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop4.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
        }
        else if (DiamondShopPanel.Instance != null)
        {
            
            // The bought item id is recorded on the diamond shop panel, and shoptype is reset to 0
            // after the request is sent.
            DiamondShopPanel.baoshiid = id;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.Shop5.GetID(), (int)GameShop.MessageID.c2s_BuyItem, msg);
            CallGoods.shoptype = 0;
        }
    }

    public void InfoInit()
    {
        image.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(id).icon);
        // The name label joins item name and quantity with an X, so num 3 gives the item name
        // followed by "X3".
        eqname.text = string.Format("{0}X{1}", DataSet.GetItem(id).name, num);
        eqnum.text = string.Format(DataSet.text("ui_have_num_1"), GamePlayer.LocalPlayer.Package.ItemNumber(id));
        eqdescription.text = GamePlayer.GetItemDetailInfo(id, null);
        eqdescription.GetComponent<UIWidget>().ResizeCollider();
        // Only the cost slot at costindex is activated; the other slots keep their prefab state.
        costtype[costindex].gameObject.SetActive(true);
        cost[costindex].text = string.Format("{0}",costmoney);
    }
    void OnDestroy()
    {
        // OnDestroy also clears Instance, so a popup destroyed without Close is not returned by a
        // later Open.
        Instance = null;
    }

    /// <summary>
    /// A shop's answer to the buy: true when bought (the popup then closes), else the error shows.
    /// </summary>
    public static bool Bought(Msg msg)
    {
        Engine.HideWaitingUI();
        GameShop.Msg_c2s_BuyItemAck a = msg.BodyToObject<GameShop.Msg_c2s_BuyItemAck>();
        if (a.result == 1)
        {
            UIDialog.Open(DataSet.text("ui_buy_success_at_store"));
            Close();
            return true;
        }
        UIDialog.Open(DataSet.GetErrorString(a.error));
        return false;
    }

    /// <summary>
    /// An existing popup is returned as is. Because InfoInit runs only from Start, new static
    /// values set in the meantime are not redrawn.
    /// </summary>
    public static PopBuyPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, 
            UIManager.Instance.UIList[(int)(UIType.PopBuyPanel)]).GetComponent<PopBuyPanel>();

        return Instance;
    }
    public static void Close()
    {
        // The static fields are zeroed before the Instance check, so Close resets them even when
        // no popup exists.
        id = 0;
        indexshop = 0;
        costindex = 0;
        costmoney = 0;
        num = 0;
        if (null == Instance)
        {
            return;
        }
        GameObject.Destroy(Instance.gameObject);
        Instance = null;
    }
}
