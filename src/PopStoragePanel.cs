using UnityEngine;

/// <summary>
/// The storage item chosen in the laboratory (UILaboratory.propsid): use one, or sell some through
/// the count popup (SaleNumSetPanel).
/// </summary>
public class PopStoragePanel : MonoBehaviour
{
    // Storage filter last chosen in StoragePanel: 0 all, 1 parts, 2 equipments, 3 props, 4 gems.
    public int sltclassfiy;

    public UITexture image;
    public UILabel itemname;
    public UILabel itemnum;
    public UILabel description;
    public UIImageButton usebtn;
    public UIImageButton salebtn;

    void Start()
    {
        UIEventListener.Get(usebtn.gameObject).onClick = OnUse;
        UIEventListener.Get(salebtn.gameObject).onClick = OnSale;
    }

    void Update()
    {
        // The laboratory re-clicks its row after each change, so the popup follows the count.
        int id = UILaboratory.ShowChosen(image, itemname);
        if (id == 0)
        {
            return;
        }
        config_item item = DataSet.GetItem(id);
        itemnum.text = string.Format(DataSet.text("ui_have_num_1"), GamePlayer.LocalPlayer.Package.ItemNumber(id));
        description.text = GamePlayer.GetItemDetailInfo(id, null);
        usebtn.isEnabled = item.canUse != 0;
        salebtn.isEnabled = item.canSell != 0;
    }

    public void OnUse(GameObject go)
    {
        GamePlayer.Msg_c2s_UseItem msg = new GamePlayer.Msg_c2s_UseItem();
        msg.itemId = UILaboratory.Instance.propsid;
        msg.count = 1;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_UseItem, msg);
        Engine.ShowWaitingUI();
    }

    public void OnSale(GameObject go)
    {
        UILaboratory.Instance.numsetpanel.Show(UILaboratory.Instance.propsid);
    }
}
