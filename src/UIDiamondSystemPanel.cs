/*
 * Shows the four equipment slots of a card and, for the selected slot, up to five diamond holes,
 * with buttons to DiamondShopPanel, EquipBroken and back to MainTable. Start wires the buttons,
 * takes the first card in the local player's package, builds the card list and fills the display.
 * OnOpenHole clears all five hole views, then fills the holes that the selected equipment has, and
 * remembers the slot in eqposclick_save so that DiamondSystemInfo can redraw the same slot later.
 * OnLockDiamondAck handles the server reply, shows a message, closes PopDiamBag and refreshes on
 * success. Open and Close keep one static Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIDiamondSystemPanel : MonoBehaviour
{
    public GameObject father;
    public GameObject son;
    public UIButton[] equipselt;
    public UITexture[] equipmenticon;
    public UITexture piloticon;
    public BitmapFont fc;
    public UIImageButton diamshopbtn;
    public UIImageButton equipbreakupbtn;
    public UIImageButton backbtn;
    public EquipHoleInfo[] holeinfo;
    public UIImageButton helpbtn;
    public PopRolePanel rulepanel;
    /// <summary>
    /// Entries made by CreateRobotList; DestroyRobotList destroys them and empties the list before
    /// each rebuild.
    /// </summary>
    List<CallRobot> crobj = new List<CallRobot>();
    /// <summary>
    /// The card whose equipment is shown; Start sets it to the first card, and the display methods
    /// read it.
    /// </summary>
    public GameCard card;
    /// <summary>
    /// Index 0 to 3 of the last selected slot; it starts at 0, so the first refresh shows slot 0.
    /// </summary>
    int eqposclick_save;
    public static UIDiamondSystemPanel Instance;

    void Start()
    {
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(diamshopbtn.gameObject).onClick = OnDiamShop;
        UIEventListener.Get(equipbreakupbtn.gameObject).onClick = OnEquipBreakUp;
        UIEventListener.Get(equipselt[0].gameObject).onClick = OnOpenHole;
        UIEventListener.Get(equipselt[1].gameObject).onClick = OnOpenHole;
        UIEventListener.Get(equipselt[2].gameObject).onClick = OnOpenHole;
        UIEventListener.Get(equipselt[3].gameObject).onClick = OnOpenHole;
        UIEventListener.Get(helpbtn.gameObject).onClick = OnHelp;
        // Requires at least one card in the package.
        card = GamePlayer.LocalPlayer.Package.cards[0];
        // The card must already be set when DiamondSystemInfo reads it.
        CreateRobotList();
        DiamondSystemInfo();
    }

    void Update()
    {
    }

    void OnHelp(GameObject go)
    {
        rulepanel.gameObject.SetActive(true);
        rulepanel.transform.Find("Label").GetComponent<UILabel>().text = DataSet.world.rule_weapon_factory;
    }
    /// <summary>
    /// 返回
    /// </summary>
    /// <param name="go"></param>
    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    /// <summary>
    /// 钻石商店
    /// </summary>
    /// <param name="go"></param>
    public void OnDiamShop(GameObject go)
    {
        DiamondShopPanel.Open();
    }

    /// <summary>
    /// 钻石分解
    /// </summary>
    /// <param name="go"></param>
    public void OnEquipBreakUp(GameObject go)
    {
        EquipBroken.Open();
    }

    public void OnseltEquipOneShow()
    {
        // Sets the toggle as well, so the highlighted slot matches the holes shown.
        equipselt[0].GetComponent<UIToggle>().value = true;
        equipselt[0].GetComponent<UIToggle>().startsChecked = true;
        OnOpenHole(equipselt[0].gameObject);
    }
    /// <summary>
    /// 开孔或钻石
    /// </summary>
    /// <param name="go"></param>
    public void OnOpenHole(GameObject go)
    {
        // Each hole is cleared and disabled first, so holes from the previously selected equipment
        // never linger.
        for (int i = 0; i < 5; i++)
        {
            holeinfo[i].HoleInfomation(null, 0, 0, 0, 0);
            holeinfo[i].gameObject.GetComponent<UIImageButton>().isEnabled = false;
        }
        for (int i = 0; i < 4; i++)
        {
            // A click on anything other than the four slot buttons only clears the holes and keeps
            // eqposclick_save.
            if (go == equipselt[i].gameObject)
            {
                eqposclick_save = i;
                // An empty slot (ID 0) leaves all five holes disabled.
                if (card.GetEquipID(i) != 0)
                {
                    // A nonzero slotN means hole N exists, and card.slots[i].diamonds[N-1] holds
                    // what is set in it; for example, slot2 = 0 keeps holeinfo[1] disabled
                    // whatever diamonds[1] holds.
                    int h1 = card.GetEquip(i).slot1;
                    int h1_diam = card.slots[i].diamonds[0];
                    if (h1 != 0)
                    {
                        holeinfo[0].gameObject.GetComponent<UIImageButton>().isEnabled = true;
                        holeinfo[0].HoleInfomation(card, i, 0, h1, h1_diam);
                    }

                    int h2 = card.GetEquip(i).slot2;
                    int h2_diam = card.slots[i].diamonds[1];
                    if (h2 != 0)
                    {
                        holeinfo[1].gameObject.GetComponent<UIImageButton>().isEnabled = true;
                        holeinfo[1].HoleInfomation(card, i, 1, h2, h2_diam);
                    }

                    int h3 = card.GetEquip(i).slot3;
                    int h3_diam = card.slots[i].diamonds[2];
                    if (h3 != 0)
                    {
                        holeinfo[2].gameObject.GetComponent<UIImageButton>().isEnabled = true;
                        holeinfo[2].HoleInfomation(card, i, 2, h3, h3_diam);
                    }

                    int h4 = card.GetEquip(i).slot4;
                    int h4_diam = card.slots[i].diamonds[3];
                    if (h4 != 0)
                    {
                        holeinfo[3].gameObject.GetComponent<UIImageButton>().isEnabled = true;
                        holeinfo[3].HoleInfomation(card, i, 3, h4, h4_diam);
                    }

                    int h5 = card.GetEquip(i).slot5;
                    int h5_diam = card.slots[i].diamonds[4];
                    if (h5 != 0)
                    {
                        holeinfo[4].gameObject.GetComponent<UIImageButton>().isEnabled = true;
                        holeinfo[4].HoleInfomation(card, i, 4, h5, h5_diam);
                    }
                }
            }
        }
    }
    
    private void DestroyRobotList()
    {
        if (crobj.Count != 0)
        {
            for (int i = 0; i < crobj.Count; i++)
            {
                CallRobot item = crobj[i];
                // Destroy is deferred to the end of the frame, so the list can be cleared right
                // after this loop.
                Destroy(item.gameObject);
            }
            crobj.Clear();
        }
    }

    public void CreateRobotList()
    {
        DestroyRobotList();
        int count = GamePlayer.LocalPlayer.Package.cards.Count;
        for (int i = 0; i < count; i++)
        {
            // This local card shadows the field, which the loop leaves unchanged.
            GameCard card = GamePlayer.LocalPlayer.Package.cards[i];
            CallRobot cs = NGUITools.AddChild(father, son).GetComponent<CallRobot>();
            // Entries stack downward 130 units apart, at y = 130, 0, -130 and so on.
            cs.transform.localPosition = new Vector3(0, 130 - i * 130);
            cs.RobotInfo(card);
            crobj.Add(cs);
            // The first entry is clicked and toggled on, matching the card Start selects.
            if (i == 0)
            {
                cs.OnClick();
                cs.GetComponent<UIToggle>().value = true;
                cs.GetComponent<UIToggle>().startsChecked = true;
            }
        }
    }

    public void DiamondSystemInfo()
    {
        // An empty slot (ID 0) clears its icon instead of loading one.
        equipmenticon[0].mainTexture = card.GetEquipID(0) != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(card.GetEquipID(0)).icon) : null;
        equipmenticon[1].mainTexture = card.GetEquipID(1) != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(card.GetEquipID(1)).icon) : null;
        equipmenticon[2].mainTexture = card.GetEquipID(2) != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(card.GetEquipID(2)).icon) : null;
        equipmenticon[3].mainTexture = card.GetEquipID(3) != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(card.GetEquipID(3)).icon) : null;
        piloticon.mainTexture = ResourceManager.LoadIcon(card.icon2());
        fc.number = card.fc();
        // OnOpenHole repeats this same reset.
        for (int i = 0; i < 5; i++)
        {
            holeinfo[i].HoleInfomation(null, 0, 0, 0, 0);
            holeinfo[i].gameObject.GetComponent<UIImageButton>().isEnabled = false;
        }
        // Redraws the last chosen slot, so a refresh after a diamond change stays on the same
        // equipment.
        OnOpenHole(equipselt[eqposclick_save].gameObject);
    }

    public void OnLockDiamondAck(Msg msg)
    {
        // Hides the waiting UI first, whatever the outcome.
        Engine.HideWaitingUI();
        GameCard.Msg_s2c_LockDiamondAck ack = msg.BodyToObject<GameCard.Msg_s2c_LockDiamondAck>();
        if (string.IsNullOrEmpty(ack.error))
        {
            // PopDiamBag.ItemID 0 picks the take-out message; any other value picks the take-in
            // message.
            if (PopDiamBag.ItemID == 0)
            {
                UIDialog.Open(DataSet.text("ui_take_out_success"), null, null);
            }
            else
            {
                UIDialog.Open(DataSet.text("ui_take_in_success"), null, null);
            }
            PopDiamBag.Close();
            DiamondSystemInfo();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error), null, null);
        }
        // PopDiamBag is closed on the error path too.
        PopDiamBag.Close();
    }

    public static UIDiamondSystemPanel Open()
    {
        // Returns the live panel instead of building a second one.
        if (Instance != null)
        {
            return Instance;
        }
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIDiamondSystemPanel") as GameObject).GetComponent<UIDiamondSystemPanel>();
        return Instance;
    }

    public static void Close()
    {
        if (Instance == null) return;
        Destroy(Instance.gameObject);
        // Cleared at once so that an Open in the same frame builds a fresh panel.
        Instance = null;
    }
}
