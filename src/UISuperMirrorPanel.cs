/*
 * Runs the mirror challenge panel. It shows an icon for each eligible card in the package and up
 * to three drop items for the chosen mirror level, along with attempts left, the ticket price, and
 * the blessing buff and messages. It enables the bless, fight and quick-battle (SaoDang) buttons
 * from the local player's mirrorSystem. Start builds the icons before calling SuperMirrorInfo,
 * which reads the supercardnum they set, so that order matters. The acks for blessing and for
 * buying tickets call SuperMirrorInfo again. Only one panel exists, loaded from the
 * "UISuperMirrorPanel" resource.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
public class UISuperMirrorPanel : MonoBehaviour {
    /// <summary>
    /// The parent object and the prefab cloned once for each card icon.
    /// </summary>
    public GameObject father, son;
    public UIImageButton rulebtn, backbtn, buybtn, fightbtn;
    /// <summary>
    /// Paired with dropsicon slot by slot; SuperMirrorInfo touches indices 0 to 3 of both, so each
    /// needs four entries.
    /// </summary>
    public UIButton[] drops;
    public UITexture[] dropsicon;
    public UIImageButton blessbtn;
    public UILabel todaycount, buycost, buffvalue, blessinfo, blesscount;
    public UIImageButton SaoDangBtn;
    public GameObject bubble;
    public PopRolePanel poprulepanel;
    public PopBlessPanel popblesspanel;
                             
    /// <summary>
    /// While this is 0, SuperMirrorInfo shows no drops and disables fight and quick battle; OnDrop
    /// looks it up as a GameCard.
    /// </summary>
    public long mirrorid;
    public int mirrorlevelid;
    /// <summary>
    /// Set by CreateSuperIcon; 0 disables bless, fight and quick battle.
    /// </summary>
    public int supercardnum;
    /// <summary>
    /// Only SaoDang sets this to true; nothing in this class sets it back to false.
    /// </summary>
    public bool CombatType = false;  //记录战斗类型
    /// <summary>
    /// OnDrop finds an item by the pressed object's name, so the drop buttons need distinct names;
    /// Add would throw on a duplicate key.
    /// </summary>
    public Dictionary<string, int> ButtonDic = new Dictionary<string, int>();//记录物品按钮ID
    
    public static UISuperMirrorPanel Instance;

    //扫荡
    private UILabel SaoDangJuan;
    /// <summary>
    /// Quick battle starts visible but disabled, and stays so until SuperMirrorInfo calls
    /// UpSaoDangBtn.
    /// </summary>
    void Awake()
    {
        SaoDangBtn.isEnabled = false;
        SaoDangBtn.gameObject.SetActive(true);
    }
    void Start ()
    {
        UIEventListener.Get(rulebtn.gameObject).onClick = OnRule;
        UIEventListener.Get(backbtn.gameObject).onClick = OnBack;
        UIEventListener.Get(buybtn.gameObject).onClick = OnBuy;
        UIEventListener.Get(drops[0].gameObject).onPress = OnDrop;
        UIEventListener.Get(drops[1].gameObject).onPress = OnDrop;
        UIEventListener.Get(drops[2].gameObject).onPress = OnDrop;
        UIEventListener.Get(drops[3].gameObject).onPress = OnDrop;
        UIEventListener.Get(blessbtn.gameObject).onClick = OnBless;
        UIEventListener.Get(fightbtn.gameObject).onClick = OnFight;
        UIEventListener.Get(SaoDangBtn.gameObject).onClick = SaoDang;
        // The label is found once here, so UpSaoDangJuan must not run before Start.
        SaoDangJuan = SaoDangBtn.transform.Find("QuickAttack/Label").GetComponent<UILabel>();
        CreateSuperIcon();
        SuperMirrorInfo();
	}
    /// <summary>
    /// For example, with a world minimum of 3 a bless level of 2 disables the button and 3 enables
    /// it.
    /// </summary>
    public void UpSaoDangBtn()
    {
        if (GamePlayer.LocalPlayer.mirrorSystem.bless_level >= DataSet.world.mirror_saodan_min_zhufu_value)
        {
            SaoDangBtn.isEnabled = true;
        }
        else
        {
            SaoDangBtn.isEnabled = false;
        }
        
    }
     /// <summary>
     /// Shows the package count of item id 41 as "X n" and refreshes the attempts left when
     /// mirrorSystem exists.
     /// </summary>
     public void UpSaoDangJuan()
     {
         SaoDangJuan.text = "X " + GamePlayer.LocalPlayer.Package.ItemNumber(41);
         if (GamePlayer.LocalPlayer.mirrorSystem != null)
         {
             todaycount.text = string.Format(DataSet.text("ui_times_1"), GamePlayer.LocalPlayer.mirrorSystem.battle_left_count);
         }
     }
    void Update ()
    {
	}
    public void SaoDang(GameObject go)
    {
         
        // Checks the same threshold as UpSaoDangBtn again when clicked.
        if (GamePlayer.LocalPlayer.mirrorSystem.bless_level >= DataSet.world.mirror_saodan_min_zhufu_value)
        {
            CombatType = true;
            // Opens the same group panel as OnFight and differs only in setting CombatType first.
            PopSetGroupPanel.Open(0);
        }
        else 
        {
            UIDialog.Open("错误");
        }

    }
    public void OnRule(GameObject go)
    {
        poprulepanel.gameObject.SetActive(true);
        poprulepanel.transform.Find("Label").GetComponent<UILabel>().text=DataSet.world.rule_mirror_system;
    }
    public void OnBack(GameObject go)
    {
        Close();
        MainTable.Open();
    }
    /// <summary>
    /// The dialog passes the pressed button's text, so only the text equal to the localized "ui_ok"
    /// sends the purchase.
    /// </summary>
    void OnConfirmBuy(string name)
    {
        if (name == DataSet.text("ui_ok"))
        {
            if (GamePlayer.LocalPlayer.mirrorSystem != null)
            {
                Engine.ShowWaitingUI();
                // The request has no body; BuySuperMirrorCountAck handles the reply.
                Client.Instance.SendMessage(GamePlayer.LocalPlayer.mirrorSystem.GetID(), (int)GameMirrorSystem.MsgType.eMT_c2s_BuyBattleTicket, null);
            }
            else
            {
                UIDialog.Open("GamePlayer.LocalPlayer.mirrorSystem not exist");
            }
        }
        else
        {
            return;
        }
    }
    public void OnBuy(GameObject go)
    {
        UIDialog.Open(DataSet.text("ui_mirror_buy_count"),
             new string[] {  DataSet.text("ui_ok"), DataSet.text("ui_cancel") }, OnConfirmBuy);
    }
    /// <summary>
    /// A press (b true) shows the bubble with the item's name and description; a release clears the
    /// text and hides it.
    /// </summary>
    public void OnDrop(GameObject go, bool b)
    {
        int id = ButtonDic[go.name];
        if (b)
        {
            bubble.SetActive(true);
            GameCard card = ObjectManager.Find<GameCard>(mirrorid);
            int cardid = DataSet.GetCard(card.baseId).ssId;
            string cardname = DataSet.GetCard(card.baseId).name;
            List<int> PieceInt = PieceID(cardname);//进化ID
            if (bubble.activeSelf)
            {
                bubble.transform.Find("Label").GetComponent<UILabel>().text = string.Format("{0}\n\n{1}",
                    DataSet.GetItem(id).name, DataSet.GetItem(id).description);
            }
        }
        else
        {
            bubble.transform.Find("Label").GetComponent<UILabel>().text = string.Empty;
            bubble.SetActive(false);
        }
    }
    public void OnBless(GameObject go)
    {
        popblesspanel.gameObject.SetActive(true);

    }
    public void OnFight(GameObject go)
    {
        PopSetGroupPanel.Open(0);

    }
    //初始化物体的ICON
    private List<CallSuperIcon> csiobj = new List<CallSuperIcon>();//记录创建的所有物体
    /// <summary>
    /// Destroys the icons from the previous build and clears the list, so CreateSuperIcon can run
    /// again without duplicating them.
    /// </summary>
    private void Destroycsiobj()
    {
        if (csiobj.Count != 0)
        {
            for (int i = 0; i < csiobj.Count; i++)
            {
                CallSuperIcon des = csiobj[i];
                Destroy(des.gameObject);
            }

            csiobj.Clear();
        }
    }
    public void CreateSuperIcon()
    {
        Destroycsiobj();
        List<GameCard> csi = new List<GameCard>();
        for (int i = 0; i < GamePlayer.LocalPlayer.Package.cards.Count; i++)
        {
            // Only cards whose static type is non-zero get an icon.
            if (DataSet.GetCard(GamePlayer.LocalPlayer.Package.cards[i].baseId).type != 0)
            {
                csi.Add(GamePlayer.LocalPlayer.Package.cards[i]);
            }
        }
        int count = csi.Count;
        for (int i = 0; i < count; i++)
        {

            CallSuperIcon superIcon = NGUITools.AddChild(father, son).GetComponent<CallSuperIcon>();
            // Lays the icons out in three columns: x = -100 + (i % 3) * 100, y = 80 - (i / 3) *
            // 110; for example, i = 4 lands at (0, -30).
            superIcon.transform.localPosition = new Vector3(-100 + i % 3 * 100, 80 - i / 3 * 110, 0);//位置
            superIcon.SuperIconInfo(csi[i].icon1());//图片
            // Each icon carries its card's id and mirror level id.
            superIcon.supercardid = csi[i].GetID();
            superIcon.MirroringID = csi[i].mirrorlevelid();
            csiobj.Add(superIcon);
        }
        // SuperMirrorInfo reads this count when it enables the buttons.
        supercardnum = count;
        csi.Clear();
    }
    /// <summary>
    /// Scans every super evolution entry whose target card's name equals name and collects the ssId
    /// of each non-zero card1 to card3. A repeat is skipped, so the order is that of first
    /// appearance. The match is by name, so all targets sharing a name count.
    /// </summary>
    public List<int> PieceID(string name)
    {
        List<int> ListID = new List<int>();
        int count = DataSet.super_evolution.Count;
        for (int i = 0; i < count; i++)
        {
            int carid1 = DataSet.super_evolution[i].card1;
            if (carid1 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    if (!ListID.Contains(DataSet.GetCard(carid1).ssId))
                    {
                        ListID.Add(DataSet.GetCard(carid1).ssId);
                    }
                }
            }
            int carid2 = DataSet.super_evolution[i].card2;
            if (carid2 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    if (!ListID.Contains(DataSet.GetCard(carid2).ssId))
                    {
                        ListID.Add(DataSet.GetCard(carid2).ssId);
                    }
                }
            }
            int carid3 = DataSet.super_evolution[i].card3;
            if (carid3 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    if (!ListID.Contains(DataSet.GetCard(carid3).ssId))
                    {
                        ListID.Add(DataSet.GetCard(carid3).ssId);
                    }
                }
            }
        }
        return ListID;
    }
    /// <summary>
    /// Uses the same scan as PieceID but returns the item icon of each ssId and keeps repeats.
    /// </summary>
    public List<string> PieceStr(string name)
    {
        List<string> ListStr = new List<string>();
        int count = DataSet.super_evolution.Count;
        for (int i = 0; i < count; i++)
        {
            int carid1 = DataSet.super_evolution[i].card1;
            if (carid1 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    ListStr.Add(DataSet.GetItem(DataSet.GetCard(carid1).ssId).icon);
                }
            }
            int carid2 = DataSet.super_evolution[i].card2;
            if (carid2 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    ListStr.Add(DataSet.GetItem(DataSet.GetCard(carid2).ssId).icon);
                }
            }
            int carid3 = DataSet.super_evolution[i].card3;
            if (carid3 != 0)
            {
                if (DataSet.GetCard(DataSet.super_evolution[i].card_target).name == name)
                {
                    ListStr.Add(DataSet.GetItem(DataSet.GetCard(carid3).ssId).icon);
                }
            }
        }
        return ListStr;
    }
    /// <summary>
    /// Recomputes all buttons and labels; bless and fight are re-enabled first and quick battle
    /// follows the bless level, then each is disabled where its conditions fail.
    /// </summary>
    public void SuperMirrorInfo()
    {
        // Cleared first because the drop slots are added again below, and Add would throw on keys
        // left from the previous call.
        ButtonDic.Clear();
        blessbtn.isEnabled = true;
        fightbtn.isEnabled = true;
        // Runs before the checks below so they can still disable quick battle.
        UpSaoDangBtn();
        // Blessing is only possible with cards, attempts left and no bless level set yet; quick
        // battle needs the bless level, so a set one leaves it as UpSaoDangBtn put it.
        if (supercardnum == 0 || GamePlayer.LocalPlayer.mirrorSystem.battle_left_count == 0 || GamePlayer.LocalPlayer.mirrorSystem.bless_level!=0)
        { blessbtn.isEnabled = false; }

        // Fight and quick battle need cards, attempts left and a chosen mirror.
        if (supercardnum == 0 || GamePlayer.LocalPlayer.mirrorSystem.battle_left_count == 0 || mirrorid == 0)
        { fightbtn.isEnabled = false; SaoDangBtn.isEnabled = false;}
        // All slots are hidden first, so a level with fewer items leaves no stale slots visible.
        drops[0].gameObject.SetActive(false);
        drops[1].gameObject.SetActive(false);
        drops[2].gameObject.SetActive(false);
        drops[3].gameObject.SetActive(false);
        dropsicon[0].gameObject.SetActive(false);
        dropsicon[1].gameObject.SetActive(false);
        dropsicon[2].gameObject.SetActive(false);
        dropsicon[3].gameObject.SetActive(false);
        if (mirrorid != 0)
        {
            // GetCardIcon yields at most three ids, so this loop fills slots 0 to 2 at most.
            List<int> IconID = GetCardIcon(mirrorlevelid);
            for (int i = 0; i < IconID.Count; i++)
            {
                if (i < 4)
                {
                    drops[i].gameObject.SetActive(true);
                    dropsicon[i].gameObject.SetActive(true);
                    dropsicon[i].mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(IconID[i]).icon);
                    ButtonDic.Add(drops[i].name, IconID[i]);
                }

            }
        }
        if (GamePlayer.LocalPlayer.mirrorSystem != null)
        {
            todaycount.text = string.Format(DataSet.text("ui_times_1"),GamePlayer.LocalPlayer.mirrorSystem.battle_left_count);
            // The purchase count indexes the cost table; for example, with three costs a count of
            // 1 shows cost[1], and a count of 3 shows "∞" and the sold-out text.
            if (GamePlayer.LocalPlayer.mirrorSystem.buy_ticket_count < DataSet.world.mirror_system_buy_ticket_cost.Length)
            {
                buycost.text = string.Format("{0}", DataSet.world.mirror_system_buy_ticket_cost[GamePlayer.LocalPlayer.mirrorSystem.buy_ticket_count]);
                buybtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_buy_count");
            }
            else
            {
                buycost.text = ("∞");
                buybtn.transform.Find("Label").GetComponent<UILabel>().text = DataSet.text("ui_buy_out");
            }
            //祝福buff=基础祝福值+额外祝福值*祝福人数  底表提供
            float blessvalue = 0;
            // Level 0 means no blessing is set, so the buff stays 0 and the bless table is not
            // read.
            if (GamePlayer.LocalPlayer.mirrorSystem.bless_level != 0)
            {
                 blessvalue = DataSet.GetMirrorBless(GamePlayer.LocalPlayer.mirrorSystem.bless_level).bonuses +
                    DataSet.GetMirrorBless(GamePlayer.LocalPlayer.mirrorSystem.bless_level).unit_bonuses * GamePlayer.LocalPlayer.mirrorSystem.current_bless_player_count;
            }
            // The buff is a fraction scaled by 100 for display; for example, 0.1 + 0.02 × 5
            // players = 0.2 shows as 20.
            buffvalue.text = string.Format(DataSet.text("ui_current_buff_p_1"), (blessvalue * 100));
            int mesnum = GamePlayer.LocalPlayer.mirrorSystem.msg_list.Count;
            // The text is rebuilt from scratch on every call, one line per message.
            blessinfo.text = string.Empty;
            for (int i = 0; i < mesnum; i++)
            {
                blessinfo.text += string.Format("{0}\n", GamePlayer.LocalPlayer.mirrorSystem.msg_list[i]);
            }

            int bless_player_count = 0;
            // The maximum number of blessing players comes from the bless table for the current
            // level, or 0 when no level is set.
            if (GamePlayer.LocalPlayer.mirrorSystem.bless_level != 0)
            {
                bless_player_count = DataSet.GetMirrorBless(GamePlayer.LocalPlayer.mirrorSystem.bless_level).bless_player_count;
            }
            
                blesscount.text = string.Format(DataSet.text("ui_current_bless_count_2"),
                GamePlayer.LocalPlayer.mirrorSystem.current_bless_player_count, bless_player_count);
        }
        else
        {
            UIDialog.Open("GamePlayer.LocalPlayer.mirrorSystem not exist");
        }
    }
    /// <summary>
    /// Reads prob_item_1 to prob_item_3 of the level, keeps their order and drops zeros, so the
    /// list holds zero to three ids.
    /// </summary>
    public List<int> GetCardIcon(int id)
    {
        List<int> icon = new List<int>();
        int icon1 = DataSet.GetMirrorLevel(id).prob_item_1;
        int icon2 = DataSet.GetMirrorLevel(id).prob_item_2;
        int icon3 = DataSet.GetMirrorLevel(id).prob_item_3;
        if (icon1 != 0) { icon.Add(icon1); }
        if (icon2 != 0) { icon.Add(icon2); }
        if (icon3 != 0) { icon.Add(icon3); }
        return icon;
    }
    public void SetBlessGradeAck(Msg msg)
    {
        Engine.HideWaitingUI();
        GameMirrorSystem.Msg_s2c_SetBlessLevelAck ack = msg.BodyToObject<GameMirrorSystem.Msg_s2c_SetBlessLevelAck>();
        // An empty error means success; otherwise the error id is turned into a display string.
        if (string.IsNullOrEmpty(ack.error))
        {
            UIDialog.Open(DataSet.text("ui_bless_success"));
            blessbtn.isEnabled = false;
            SuperMirrorInfo();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ack.error));
        }
    }
    public void BuySuperMirrorCountAck(Msg msg)//购买挑战次数
    {
        Engine.HideWaitingUI();
        GameMirrorSystem.Msg_s2c_BuyBattleTicketAck ackmsg = msg.BodyToObject<GameMirrorSystem.Msg_s2c_BuyBattleTicketAck>();
        // An empty error means the ticket was bought and the panel is recomputed; otherwise the
        // error string is shown.
        if (string.IsNullOrEmpty(ackmsg.error))
        {
            UIDialog.Open(DataSet.text("ui_bss"));
            SuperMirrorInfo();
        }
        else
        {
            UIDialog.Open(DataSet.GetErrorString(ackmsg.error));
        }
    }

    //创建单例

    public static UISuperMirrorPanel Open()
    {
        if (Instance != null)
        {
            return Instance;
        }

        // Unlike the other panels, the prefab is loaded from Resources by name rather than from
        // the UI manager's list.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, (GameObject)Resources.Load("UISuperMirrorPanel")).GetComponent<UISuperMirrorPanel>();



        return Instance;
    }
    //关闭单例
    public static void Close()
    {
        // Returns early when no panel is open, so repeated calls do nothing.
        if (Instance == null)
        {
            return;
        }
        Destroy(Instance.gameObject);
        Instance = null;

    }
}
