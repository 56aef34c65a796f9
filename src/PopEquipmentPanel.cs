/*
 * Redraws every frame from the laboratory's chosen item. UILaboratory.ShowChosen fills the image
 * and name and returns the id; the panel then writes the description and the material list, and
 * enables the compound button only while at least one item can be made. The compound dialog offers
 * one or many: one sends a request for a single item from the player object, many opens
 * ItemMixPanel. Either way, the reply comes back to OnCompoundEquipAck.
 */
using UnityEngine;

/// <summary>
/// The equipment chosen in the laboratory and what it is compounded from; compounding makes one at
/// once, or as many as the slider of ItemMixPanel chooses.
/// </summary>
public class PopEquipmentPanel : MonoBehaviour
{
    public UITexture image;
    public UILabel itemname;
    public UILabel description;
    public UILabel materials;
    public UIImageButton compoundbtn;

    void Start()
    {
        UIEventListener.Get(compoundbtn.gameObject).onClick = OnCompound;
    }

    void Update()
    {
        int id = UILaboratory.ShowChosen(image, itemname);
        // Id 0 means nothing is chosen, and the labels keep their last text.
        if (id == 0)
        {
            return;
        }
        config_item item = DataSet.GetItem(id);
        description.text = GamePlayer.GetItemDetailInfo(id, null);
        string text = string.Empty;
        int[,] recipe = { { item.item1, item.num1 }, { item.item2, item.num2 }, { item.item3, item.num3 } };
        for (int i = 0; i < 3; i++)
        {
            // Empty recipe slots (material id 0) are left out; each line reads "name held/needed".
            if (recipe[i, 0] != 0)
            {
                text += string.Format("{0} {1}/{2}\n", DataSet.GetItem(recipe[i, 0]).name, GamePlayer.LocalPlayer.Package.ItemNumber(recipe[i, 0]), recipe[i, 1]);
            }
        }
        materials.text = text;
        // GetItemComCount gives how many can be made; at 0 the button is disabled.
        compoundbtn.isEnabled = UILaboratory.GetItemComCount(id) > 0;
    }

    public void OnCompound(GameObject go)
    {
        UIDialog.Open(DataSet.text("ui_EquipmentCompound"), new string[] { DataSet.text("ui_EquipmentCompound_One"), DataSet.text("ui_EquipmentCompound_Much") }, OnCompoundChoice);
    }

    void OnCompoundChoice(string name)
    {
        // The choice is recognised by comparing the localized button text; any other string does
        // nothing.
        if (name == DataSet.text("ui_EquipmentCompound_One"))
        {
            GamePlayer.Msg_c2s_CompoundEquip msg = new GamePlayer.Msg_c2s_CompoundEquip();
            // propsid is the item id that CallProps stored in the laboratory when the item was
            // clicked.
            msg.id = UILaboratory.Instance.propsid;
            msg.num = 1;
            Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_CompoundEquip, msg);
            Engine.ShowWaitingUI();
        }
        if (name == DataSet.text("ui_EquipmentCompound_Much"))
        {
            ItemMixPanel.Open(UILaboratory.Instance.propsid);
        }
    }

    /// <summary>
    /// The reply to a compound from here or from ItemMixPanel.
    /// </summary>
    public void OnCompoundEquipAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GamePlayer.Msg_s2c_CompoundEquipAck ack = msg.BodyToObject<GamePlayer.Msg_s2c_CompoundEquipAck>();
        if (ack.result == 1)
        {
            // ItemMixPanel is closed in case the request came from it, and then the laboratory's
            // equipment list is refreshed.
            ItemMixPanel.Close();
            UIDialog.Open(DataSet.text("ui_compound_success"));
            UILaboratory.Instance.OnUpEquipments(null);
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
        }
    }
}
