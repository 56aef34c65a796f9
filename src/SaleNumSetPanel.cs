/*
 * Lets the player choose how many of one item to sell and shows the gold it brings. Show sets the
 * item, resets the count to 1 and activates the panel. Add and subtract keep the count between 1
 * and the number held, and each change redraws the number and the price. Confirm sends the sale
 * and shows the waiting screen, and the panel stays active until Cancel or other code hides it.
 */
using UnityEngine;

/// <summary>
/// How many of the laboratory's chosen item to sell, from one to all held, and the gold they fetch;
/// the confirm button sells them.
/// </summary>
public class SaleNumSetPanel : MonoBehaviour
{
    public UILabel numlabel;
    public UILabel pricelabel;
    public UIButton addbtn;
    public UIButton subbtn;
    public UIImageButton confirmbtn;
    public UIImageButton cancelbtn;

    int itemId;
    int count;

    void Start()
    {
        UIEventListener.Get(addbtn.gameObject).onClick = OnAdd;
        UIEventListener.Get(subbtn.gameObject).onClick = OnSub;
        UIEventListener.Get(confirmbtn.gameObject).onClick = OnConfirm;
        UIEventListener.Get(cancelbtn.gameObject).onClick = OnCancel;
    }

    public void Show(int id)
    {
        itemId = id;
        count = 1;
        gameObject.SetActive(true);
        ShowCount();
    }

    void ShowCount()
    {
        numlabel.text = count.ToString();
        // The price is the item's unit price times the count; for example, 25 times 4 gives 100,
        // which fills the format text.
        pricelabel.text = string.Format(DataSet.text("ui_sale_price_1"), DataSet.GetItem(itemId).price * count);
    }

    public void OnAdd(GameObject go)
    {
        // The upper bound is re-read from the package on every click, so it follows changes to the
        // held amount.
        if (count < GamePlayer.LocalPlayer.Package.ItemNumber(itemId))
        {
            count++;
            ShowCount();
        }
    }

    public void OnSub(GameObject go)
    {
        // The count never drops below 1.
        if (count > 1)
        {
            count--;
            ShowCount();
        }
    }

    public void OnConfirm(GameObject go)
    {
        GamePlayer.Msg_c2s_SellItem msg = new GamePlayer.Msg_c2s_SellItem();
        msg.itemId = itemId;
        msg.count = count;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_SellItem, msg);
        Engine.ShowWaitingUI();
    }

    public void OnCancel(GameObject go)
    {
        gameObject.SetActive(false);
    }
}
