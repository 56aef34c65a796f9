/*
 * Drives the prize wheel screen. Open creates one instance under the UI root. Awake attaches the
 * cell helper and the coupon popup and wires the buttons, and Start fills the currency, activity
 * time and wheel. The draw and draw-all buttons send requests and disable both buttons; the ack
 * handlers animate or list the rewards and ask UiWheelsInfoAck for a fresh record, which calls
 * back into RefreshNum, BackGamo and OpenIsEnabled. PrizeTurn is this panel's copy of the
 * drawn-record list that UiwheelsUtile reads to mark cells.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using static GameWorld;


public class UIWheelsPrizePanel : MonoBehaviour
{
    public static UIWheelsPrizePanel Instance;  //单例

    public UIImageButton backbtn;
    public UILabel GoldVal;
    public UILabel DiamondVal;
    public UILabel luckyInfo;
    public UILabel CouponVal;
    public UILabel TimesLabel;//几次
    public UILabel ChouquNeed;//每次抽圈消耗

    public UIButton AddCoupons;
    public UIImageButton GETBtn;
    public UIImageButton ChaAllBtn;
    public GameObject prizepanel;//转盘位置

    UISprite CouponsSprite;//抽圈图标
    UILabel ActimeLabel;//活动时间

    UiwheelsUtile wheelsUtile;

    [HideInInspector]public List<int> mPos = new List<int>();

    List<int> prizeTurn = new List<int>();
    public List<int> PrizeTurn { get { return prizeTurn; } set { prizeTurn = value; } }

    GameObject popBuyCoupons;

    void Awake()
    {
        wheelsUtile = transform.gameObject.AddComponent<UiwheelsUtile>();
        CouponsSprite = transform.Find("Coupons/Sprite").GetComponent<UISprite>();
        ActimeLabel = transform.Find("Left/ActTime/Label").GetComponent<UILabel>();
        popBuyCoupons = transform.Find("PopBuyCoupons").gameObject;
        popBuyCoupons.SetActive(false);
        popBuyCoupons.AddComponent<PopBuyCoupons>();

        UIEventListener.Get(backbtn.gameObject).onClick = BackBtnMet;
        UIEventListener.Get(AddCoupons.gameObject).onClick = AddCouponsMet;
        UIEventListener.Get(GETBtn.gameObject).onClick = GETBtnMet;
        UIEventListener.Get(ChaAllBtn.gameObject).onClick = ChaAllBtnMet;
    }
    void Start()
    {
        CouponsSprite.spriteName = DataSet.GetItem(14).icon;

        UISprite spr = GETBtn.transform.Find("Sprite").GetComponent<UISprite>();
        spr.spriteName = DataSet.GetItem(14).icon;
        // Gold above 1000000 is shown in units of 10000 through a text template, so 2500000 passes
        // 250 to the format; exactly 1000000 is still shown in full.
        GoldVal.text = GamePlayer.LocalPlayer.gold <= 1000000 ? GamePlayer.LocalPlayer.gold.ToString() : (string.Format(DataSet.text("ui_money_w_1"), (GamePlayer.LocalPlayer.gold / 10000)));
        DiamondVal.text = GamePlayer.LocalPlayer.diamond.ToString();

        ActimeLabel.text = TimerUtils.backtime(DataSet.world.turn_start_time).ToString("yyyy/MM/dd HH:mm:ss")   //活动时间
                       + "-" + TimerUtils.backtime(DataSet.world.turn_end_time).ToString("yyyy/MM/dd HH:mm:ss");

        CouponVal.text = GamePlayer.LocalPlayer.Package.ItemNumber(14).ToString();    //圈圈数量
        RefreshNum();
        BackGamo();   //加载物体
        OpenIsEnabled();
    }

    #region 转盘进行物体处理
    public void BackGamo()
    {
        wheelsUtile.BackGamoList(prizepanel.transform, this);
    }
    #endregion

    public void RefreshNum()
    {
        // Takes a copy of the list UiWheelsInfoAck last stored, so clearing it on destroy leaves
        // the stored record for the next open.
        PrizeTurn = new List<int>(PureSingleton<UiWheelsInfoAck>.instance.prizeTurn);

        // The per-draw cost is indexed by how many draws are recorded: 3 records read
        // Turn_pan_count[3], no records show a fixed text instead of a cost, and at 15 the index
        // is held at 14.
        if (PrizeTurn.Count == 15)
        {
            ChouquNeed.text = DataSet.world.Turn_pan_count[(PrizeTurn.Count - 1)].ToString();//每次抽圈消耗
        }
        else if (PrizeTurn.Count != 0)
        {
            ChouquNeed.text = DataSet.world.Turn_pan_count[(PrizeTurn.Count)].ToString();//每次抽圈消耗
        }
        else
        {
            ChouquNeed.text = "本次免费";
        }
        TimesLabel.text = PrizeTurn.Count.ToString() + "/15";//几次
        CouponVal.text = GamePlayer.LocalPlayer.Package.ItemNumber(14).ToString();   //圈圈数量

        InitCouponVal();
    }


    public void InitCouponVal()   //init圈圈
    {
        CouponVal.text = GamePlayer.LocalPlayer.Package.ItemNumber(14).ToString();   //圈圈数量
    }

    //转盘抽奖回调
    public void OnTurnAck(Msg msg)
    {
        var ack = msg.BodyToObject<Msg_c2s_TurnAck>();

        if (ack.error == null)
        {
            // Buttons stay disabled here; RunLights calls OpenIsEnabled once the animation stops
            // on turnId.
            wheelsUtile.StartLights(ack.turnId);
            PureSingleton<UiWheelsInfoAck>.instance.RequestTurnInfo();
            Engine.HideWaitingUI();
        }
        else
        {
            UIDialog.Open(DataSet.text(ack.error));
            Engine.HideWaitingUI();
            OpenIsEnabled();
        }
    }

    //一键抽奖回调
    public void OnTurnAllRewardAck(Msg msg)
    {
        var ack = msg.BodyToObject<Msg_c2s_TurnAllRewardAck>();

        if (ack.error == null)
        {
            // Each reward id is 1-based, so wheel config entry rewardId - 1 is shown: an item with
            // its count when cardId is 0, otherwise the card with its star value.
            foreach (var rewardId in ack.data)
            {
                if (DataSet.GetchoukaPic(rewardId - 1).cardId == 0)
                {
                    UIPanelGetItem.Instance.AddItem(DataSet.GetchoukaPic(rewardId - 1).itemId,DataSet.GetchoukaPic(rewardId - 1).number, true);
                }
                else
                {
                    UIPanelGetItem.Instance.AddItem(DataSet.GetchoukaPic(rewardId - 1).cardId, DataSet.GetchoukaPic(rewardId - 1).star, false);
                }
            }
            PureSingleton<UiWheelsInfoAck>.instance.RequestTurnInfo();
            Engine.HideWaitingUI();
            // The flag makes OnTurnInfoAck rebuild the wheel cells and re-enable the buttons when
            // the refreshed record arrives; the error branch clears it.
            PureSingleton<UiWheelsInfoAck>.instance.CriteriaTurnInfoAkc = true;
            OpenIsEnabled();

        }
        else
        {
            UIDialog.Open(DataSet.text(ack.error));
            Engine.HideWaitingUI();
            PureSingleton<UiWheelsInfoAck>.instance.CriteriaTurnInfoAkc = false;
            OpenIsEnabled();
        }
    }

    public void BackBtnMet(GameObject go)
    {
        Close();
        MainTable.Open();
    }

    public void AddCouponsMet(GameObject go)
    {
        popBuyCoupons.SetActive(true);
    }

    public void GETBtnMet(GameObject go)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (short)GameWorld.enMessage.C2S_TurnReq, null);
        // Disabling both buttons blocks a second request until an ack handler or the light
        // animation calls OpenIsEnabled.
        DisableButtons();
    }
    public void ChaAllBtnMet(GameObject go)
    {
        Engine.ShowWaitingUI();
        Client.Instance.SendMessage(GameWorld.Instance.GetID(), (short)GameWorld.enMessage.C2S_TurnAllRewardReq, null);
        DisableButtons();
    }
    void DisableButtons()
    {
        GETBtn.isEnabled = false;
        ChaAllBtn.isEnabled = false;
    }

    public void OpenIsEnabled()
    {
        GETBtn.isEnabled = true;
        ChallbtnIsEnabled();
    }

    void ChallbtnIsEnabled()     //一键抽取按钮
    {
        // Draw-all is enabled only when at least 15 draws are recorded, while OpenIsEnabled
        // re-enables the single draw button unconditionally.
        if (PrizeTurn.Count < 15)
        {
            ChaAllBtn.isEnabled = false;
        }
        else
        {
            ChaAllBtn.isEnabled = true;
        }
    }

    void OnDestroy()
    {
        Instance = null;
        prizeTurn.Clear();
        GC.Collect();
    }

    public static UIWheelsPrizePanel Open()
    {

        if (Instance != null) { return Instance; }

        // Loads the prefab as a child of the UI root; a later Open returns the cached instance
        // without loading again.
        Instance = NGUITools.AddChild(UIManager.Instance.Root.gameObject, Resources.Load("UIWheelsPrizePanel") as GameObject).GetComponent<UIWheelsPrizePanel>();

        // The receipt check runs only when a new panel is created, not when an existing one is
        // returned.
        PureSingleton<MyIAP>.instance.CheckIAPReceipt();
        return Instance;
    }
    public static void Close()
    {
        if (Instance == null) { return; }

        // Close clears Instance itself as well as in OnDestroy, so an Open right after Close
        // creates a new panel even though Unity destroys the old one later in the frame.
        Destroy(Instance.gameObject);
        Instance = null;
    }

}

/// <summary>
/// Network object type for wheel traffic; its only member reports the WHEEL2 class type.
/// </summary>
public class UIwheelsprizeNetobject : NetObject  //购买轮盘圈圈和抽奖时序列化
{

    public override int GetClassType()
    {
        return (int)NetObject.EnumType.WHEEL2;
    }

}
