/*
 * Confirms an equipment swap by showing the names of the old and new items, looked up from the ids
 * passed to Open. Confirm sends the equip request for the card and slot currently open in
 * UIFactory's equipment panel and shows the waiting screen. The popup stays open until that reply
 * is handled. Back just destroys it.
 */
using UnityEngine;

/// <summary>
/// Asks before an equipment piece replaces the one in the slot of UIFactory's equipment panel.
/// Confirming sends the equip request; PopPanel.OnEquipAck closes this popup.
/// </summary>
public class PopReplacePanel : MonoBehaviour {
    public UILabel oldname;
    public UILabel newname;
    public UIImageButton confirm;
    public UIImageButton btnback;
    public int oldid;
    public int newid;

    public static PopReplacePanel Instance;

    void Start()
    {
        // Open assigns both ids right after creating the panel, and Unity runs Start later, so the
        // ids are in place here.
        oldname.text = DataSet.GetItem(oldid).name;
        newname.text = DataSet.GetItem(newid).name;
        UIEventListener.Get(confirm.gameObject).onClick = OnConfirm;
        UIEventListener.Get(btnback.gameObject).onClick = OnBack;
    }

    public void OnConfirm(GameObject go)
    {
        Engine.ShowWaitingUI();
        GamePlayer.Msg_c2s_Equip msg = new GamePlayer.Msg_c2s_Equip();
        // The card and slot come from UIFactory at click time, so the factory and its equipment
        // panel must still be open.
        msg.card = UIFactory.Instance.equippanel.card.GetID();
        msg.item = newid;
        msg.slot = UIFactory.Instance.equippanel.solt;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), 11, msg);
    }

    public void OnBack(GameObject go)
    {
        Close();
    }

    public static PopReplacePanel Open(int oldid, int newid)
    {
        if (Instance != null)
        {
            // While a popup is open, the ids passed to a new Open are ignored.
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("PopReplacePanel") as GameObject).GetComponent<PopReplacePanel>();
        Instance.oldid = oldid;
        Instance.newid = newid;
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
