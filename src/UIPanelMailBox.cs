/*
 * Shows the local player's mails and the chosen one, and requests the read that takes its
 * attachments. Start subscribes to the mailbox's add, remove and read events, and OnDestroy
 * unsubscribes them, so the list stays current while the panel is up. Refresh rebuilds the list
 * rows and updates MainTable's mail indicator. Show fills the detail labels and rebuilds the
 * attachment icons from the mail's currencies and items.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mailbox over the main menu: the list of mails, the chosen mail with its attachments, and
/// the button that takes them (reading the mail).
/// </summary>
public class UIPanelMailBox : MonoBehaviour {
    public static UIPanelMailBox Instance;

    public UIGrid grid;
    public GameObject son;
    public UILabel title;
    public UILabel from;
    public UILabel date;
    public UILabel text;
    public UIGrid appendixgrid;
    public GameObject appendix;
    public UIImageButton takebtn;
    public UIImageButton closebtn;
    /// <summary>
    /// The mail in the detail view, or null when none is chosen; OnTake acts on it.
    /// </summary>
    public GameMail selected;
    List<GameObject> rows = new List<GameObject>();
    List<GameObject> appendixes = new List<GameObject>();

    void Start()
    {
        UIEventListener.Get(takebtn.gameObject).onClick = OnTake;
        UIEventListener.Get(closebtn.gameObject).onClick = OnClose;
        GameMailBox box = GamePlayer.LocalPlayer.MailBox;
        box.onAddMail += OnMail;
        box.onRemoveMail += OnMail;
        box.onReadMail += OnReadMail;
        Refresh();
        // The first mail is shown at once, or blank labels when the box is empty.
        Show(box.mails.Count > 0 ? box.mails[0] : null);
    }

    void OnDestroy()
    {
        // The player or mailbox may already be gone when the panel is destroyed, so the handlers
        // are removed only if both exist.
        if (GamePlayer.LocalPlayer != null && GamePlayer.LocalPlayer.MailBox != null)
        {
            GameMailBox box = GamePlayer.LocalPlayer.MailBox;
            box.onAddMail -= OnMail;
            box.onRemoveMail -= OnMail;
            box.onReadMail -= OnReadMail;
        }
        Instance = null;
    }

    /// <summary>
    /// Rebuilds the rows, newest first; a tap on a row shows that mail.
    /// </summary>
    public void Refresh()
    {
        foreach (GameObject row in rows)
        {
            Destroy(row);
        }
        rows.Clear();
        List<GameMail> mails = GamePlayer.LocalPlayer.MailBox.mails;
        for (int i = 0; i < mails.Count; i++)
        {
            GameObject row = NGUITools.AddChild(grid.gameObject, son);
            row.name = "mail" + i;
            row.GetComponent<UIMailItem>().Init(mails[i]);
            GameMail mail = mails[i];
            // mail is declared per iteration, so each row opens its own mail.
            UIEventListener.Get(row).onClick = go => Show(mail);
            rows.Add(row);
        }
        grid.repositionNow = true;
        if (MainTable.Instance != null)
        {
            // Keeps the main menu's mail marker in step with the list.
            MainTable.Instance.RefreshEmail();
        }
    }

    public void Show(GameMail mail)
    {
        selected = mail;
        title.text = mail != null ? mail.title : string.Empty;
        from.text = mail != null ? mail.from : string.Empty;
        date.text = mail != null ? mail.date : string.Empty;
        text.text = mail != null ? mail.text : string.Empty;
        foreach (GameObject a in appendixes)
        {
            Destroy(a);
        }
        appendixes.Clear();
        // With no mail, the labels are blank and no attachments are added.
        if (mail == null)
        {
            return;
        }
        // Currencies are shown as items under the player's fixed item ids, before the mail's own
        // items.
        AddAppendix(GamePlayer.ITEM_GOLD_ID, mail.gold);
        AddAppendix(GamePlayer.ITEM_DIAMOND_ID, mail.diamond);
        AddAppendix(GamePlayer.ITEM_VB_ID, mail.arena_money);
        AddAppendix(GamePlayer.ITEM_UB_ID, mail.union_money);
        foreach (GameMail.MailItem item in mail.items)
        {
            AddAppendix(item.id, item.count);
        }
        appendixgrid.repositionNow = true;
        // Only an unread mail, one with state 0, can have its attachments taken.
        takebtn.isEnabled = mail.state == 0;
    }

    void AddAppendix(int item, int count)
    {
        // Zero or negative amounts add no icon, so a mail without gold shows no gold entry.
        if (count <= 0)
        {
            return;
        }
        GameObject a = NGUITools.AddChild(appendixgrid.gameObject, appendix);
        a.name = "appendix" + appendixes.Count;
        a.GetComponent<UIMailAppendix>().Init(item, count);
        appendixes.Add(a);
    }

    /// <summary>
    /// Reads the chosen mail, which takes its attachments; a read mail has nothing left to take.
    /// </summary>
    void OnTake(GameObject go)
    {
        // Covers a tap when nothing is chosen or the chosen mail has already been read.
        if (selected == null || selected.state != 0)
        {
            UIDialog.Open(DataSet.text("ui_mail_nothing"));
            return;
        }
        Engine.ShowWaitingUI();
        GameMailBox.Msg_c2s_ReadMail msg = new GameMailBox.Msg_c2s_ReadMail();
        msg.id = selected.GetID();
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.MailBox.GetID(), (int)GameMailBox.MsgType.eMT_c2s_ReadMail, msg);
    }

    void OnMail(GameMail mail)
    {
        Refresh();
        // A new mail is shown only when nothing is chosen, so an open mail is not replaced.
        if (selected == null)
        {
            Show(mail);
        }
    }

    void OnReadMail(GameMail mail)
    {
        // Ends the waiting screen that OnTake started. Showing the read mail again turns its take
        // button off.
        Engine.HideWaitingUI();
        Refresh();
        Show(mail);
    }

    void OnClose(GameObject go)
    {
        Close();
    }

    public static UIPanelMailBox Open()
    {
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIPanelMailBox") as GameObject).GetComponent<UIPanelMailBox>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        Instance = null;
    }
}
