/*
 * Drives the game client end to end through its economy screens against an in-process server. Each
 * test makes an account past the first level, records the local player's gold, diamonds, cards or
 * items, taps through the screens, and asserts on the changed player fields and on the text of the
 * dialog that follows. Server-side state is changed by writing to game.accounts under its lock and
 * then logging in again, so the client loads it; Give bundles that sequence. Dialog, Row and
 * Choose are shared tapping helpers. Because the tests share the "EngineLoop" collection, xUnit
 * runs them one at a time, not in parallel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The economy (J11-J17, J39, J43): recruit, buy power and gold, top-up, shops, crystals, breaking
/// up, the warehouse and the laboratory, from the main screen of a role past the first level.
/// </summary>
[Collection("EngineLoop")]
public class EconomyTests : ClientTest
{
    /// <summary>
    /// Waits for the waiting screen to go and a dialog to show, and gives its text after tapping
    /// its first button.
    /// </summary>
    static string Dialog()
    {
        // The text is read only when no waiting overlay is active, so a dialog that is present
        // while a request is still outstanding is not taken as its result.
        RunUntil(() => UIDialog.Instance != null && (UIWaiting.Instance == null || !UIWaiting.Instance.gameObject.activeInHierarchy));
        string text = UIDialog.Instance.labelText.text;
        // A dialog with buttons under btnRoot is answered through ClickDialog, and one without
        // buttons is closed by tapping the dialog itself. Either way, the screen below is free for
        // the caller's next tap.
        if (UIDialog.Instance.btnRoot.transform.childCount > 0)
        {
            ClickDialog();
        }
        else
        {
            Click(UIDialog.Instance);
        }
        // One engine step lets the tap take effect before the caller reads player fields or looks
        // for the next screen.
        EngineLoop.Step();
        return text;
    }

    /// <summary>
    /// Gives the account's player items on the server, then logs in again to see them.
    /// </summary>
    MainTable Give(string account, params int[] idCount)
    {
        // Every write to game.accounts in these tests is made under a lock on that dictionary, so
        // it cannot interleave with other code that takes the same lock.
        lock (game.accounts)
        {
            // idCount holds pairs of item id and count, read two at a time. For example,
            // Give("break", 17, 2, 15, 1) adds two of item 17 and one of item 15. Negative counts
            // are passed as well, to take gold and diamonds away.
            for (int i = 0; i < idCount.Length; i += 2)
            {
                game.accounts[account].AddItem(idCount[i], idCount[i + 1]);
            }
        }
        // The running client still holds the old values, so a fresh client and login are needed
        // for the change to show. The returned main screen belongs to the new session, and screens
        // the caller held before are no longer the live ones.
        NewClient();
        LogIn(account, "pw");
        return Wait(() => MainTable.Instance);
    }

    [Fact]
    public void RecruitWithGoldAndDiamonds()
    {
        MainTable main = PastFirstLevel("rec", "Rec");
        int gold = GamePlayer.LocalPlayer.gold;
        int diamond = GamePlayer.LocalPlayer.diamond;
        int cards = GamePlayer.LocalPlayer.Package.cards.Count;
        // The button at index 3 of the main table is the one followed here by the recruit screen,
        // GainCardPanel.
        Click(main.btns[3]);
        GainCardPanel panel = Wait(() => GainCardPanel.Instance);
        // The first gold draw is free, and shows the robot drawn.
        Click(panel.gaincard[0]);
        Wait(() => PopGetRobotPanel2.Instance);
        // Unchanged gold together with exactly one more card shows the first gold draw was free.
        // The new card is the last in the list, at index cards.
        Assert.Equal(gold, GamePlayer.LocalPlayer.gold);
        Assert.Equal(cards + 1, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.Equal(1, GamePlayer.LocalPlayer.free_gold_chouka_count_today);
        Assert.True(GamePlayer.LocalPlayer.free_gold_chouka_timer > 0);
        Assert.Equal(DataSet.GetCard(GamePlayer.LocalPlayer.Package.cards[cards].baseId).name, PopGetRobotPanel2.Instance.robotname.text);
        Click(PopGetRobotPanel2.Instance.btnback);
        // Ten with gold while the free draw waits: 90000 gold, ten robots shown one after another.
        Click(panel.gaincard[1]);
        // Cards arrive with the server's reply, so the test waits for the count to reach cards +
        // 11 (the free draw plus ten) before reading gold.
        RunUntil(() => GamePlayer.LocalPlayer.Package.cards.Count == cards + 11);
        Assert.Equal(gold - 90000, GamePlayer.LocalPlayer.gold);
        // Each of the ten robots opens its own popup, and each must be closed before the next one
        // shows.
        for (int i = 0; i < 10; i++)
        {
            Click(Wait(() => PopGetRobotPanel2.Instance).btnback);
        }
        // A diamond draw: the first is free, the next is confirmed and costs 200.
        Click(panel.gaincard[2]);
        Click(Wait(() => PopGetRobotPanel2.Instance).btnback);
        // cards + 12 with diamonds unchanged shows the first diamond draw cost nothing.
        Assert.Equal(cards + 12, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.Equal(diamond, GamePlayer.LocalPlayer.diamond);
        Click(panel.gaincard[2]);
        // The second diamond draw first asks for confirmation; no card is added until ClickDialog
        // answers it.
        Assert.Equal(DataSet.text("ui_研发_钻1"), UIDialog.Instance.labelText.text);
        ClickDialog();
        RunUntil(() => GamePlayer.LocalPlayer.Package.cards.Count == cards + 13);
        Assert.Equal(diamond - 200, GamePlayer.LocalPlayer.diamond);
        // The count includes the free diamond draw, so after one free and one paid draw it is 2.
        Assert.Equal(2, GamePlayer.LocalPlayer._diamond_chouka_count);
        Click(Wait(() => PopGetRobotPanel2.Instance).btnback);
        // The VIP draw, one robot for 400.
        Click(panel.gainbtnforvip);
        Assert.Equal(DataSet.text("ui_研发_高1"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Wait(() => PopGetRobotPanel2.Instance);
        Assert.Equal(cards + 14, GamePlayer.LocalPlayer.Package.cards.Count);
        // 600 is the 200 paid for the second diamond draw plus the 400 for this VIP draw.
        Assert.Equal(diamond - 600, GamePlayer.LocalPlayer.diamond);
        Assert.Equal(1, GamePlayer.LocalPlayer._vip8_chouka_count);
        Assert.False(UIWaiting.Instance.gameObject.activeInHierarchy);
    }

    [Fact]
    public void FreeDrawsComeWhenTheirCountdownsRunOutOnTheOpenScreen()
    {
        // The setup action edits the server-side player before the client sees it. It sets the
        // gold timer to 1.0 so its countdown ends soon, and sets gold to 5000 and diamonds to 100.
        // The items array is indexed by item id minus one. These amounts are asserted unchanged at
        // the end, which shows the free draws charged nothing.
        MainTable main = PastFirstLevel("freed", "Freed", sp =>
        {
            sp.Player["free_gold_chouka_timer"] = 1.0;
            sp.Package.Get<int[]>("items")[GamePlayer.ITEM_GOLD_ID - 1] = 5000;
            sp.Package.Get<int[]>("items")[GamePlayer.ITEM_DIAMOND_ID - 1] = 100;
        });
        int cards = GamePlayer.LocalPlayer.Package.cards.Count;
        Click(main.btns[3]);
        GainCardPanel panel = Wait(() => GainCardPanel.Instance);
        // Sixty engine iterations let the 1.0 countdown run out while the recruit screen stays
        // open.
        EngineLoop.Run(60);
        // Too little gold to pay, but the countdown has run out: the draw is free.
        Click(panel.gaincard[0]);
        Click(Wait(() => PopGetRobotPanel2.Instance).btnback);

        // The same with diamonds (a draw's reply reads the timers again, so in a new login).
        lock (game.accounts)
        {
            // The diamond timer is set on the server and then loaded by a new login.
            game.accounts["freed"].Player["free_diamond_chouka_timer"] = 1.0;
        }
        NewClient();
        LogIn("freed", "pw");
        Click(Wait(() => MainTable.Instance).btns[3]);
        panel = Wait(() => GainCardPanel.Instance);
        EngineLoop.Run(60);
        Click(panel.gaincard[2]);
        Wait(() => PopGetRobotPanel2.Instance);
        // Two more cards means one free gold draw and one free diamond draw, with gold and
        // diamonds untouched.
        Assert.Equal(cards + 2, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.Equal(5000, GamePlayer.LocalPlayer.gold);
        Assert.Equal(100, GamePlayer.LocalPlayer.diamond);
    }

    [Fact]
    public void BuyPowerAndGold()
    {
        MainTable main = PastFirstLevel("buy", "Buy");
        int diamond = GamePlayer.LocalPlayer.diamond;
        int power = GamePlayer.LocalPlayer.power;
        Click(main.addpowerbtn);
        BuyAttentionPanel panel = Wait(() => BuyAttentionPanel.Instance);
        // The count text takes purchases left and the daily total, so it reads (2, 2) before the
        // buy and (1, 2) after it.
        Assert.Equal(string.Format(DataSet.text("ui_can_buy_count_2"), 2, 2), panel.buycount.text);
        Click(panel.btnbuy);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(power + DataSet.world.player_buy_power_number, GamePlayer.LocalPlayer.power);
        // The first purchase of the day is charged the first entry of player_buy_power_cost.
        Assert.Equal(diamond - DataSet.world.player_buy_power_cost[0], GamePlayer.LocalPlayer.diamond);
        Assert.Equal(string.Format(DataSet.text("ui_can_buy_count_2"), 1, 2), panel.buycount.text);
        Click(panel.btnback);

        int gold = GamePlayer.LocalPlayer.gold;
        Click(main.addgold);
        // Buying gold uses the same panel class as buying power; only the button on the main table
        // differs.
        panel = Wait(() => BuyAttentionPanel.Instance);
        Click(panel.btnbuy);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        Assert.Equal(gold + DataSet.world.player_buy_gold_number, GamePlayer.LocalPlayer.gold);
        Assert.Equal(1, GamePlayer.LocalPlayer.buy_gold_count_today);
    }

    /// <summary>
    /// Taps a row of a list as NGUI does (its OnClick), then waits for the buy popup.
    /// </summary>
    static PopBuyPanel Row(GameObject father, int i)
    {
        // SendMessage calls OnClick on every component of the row's object that has that method,
        // the way NGUI delivers a tap. This reaches rows that Click is not used for.
        father.transform.GetChild(i).gameObject.SendMessage("OnClick");
        return Wait(() => PopBuyPanel.Instance);
    }

    [Fact]
    public void BuyInTwoShopsAndRefresh()
    {
        PastFirstLevel("shop", "Shop");
        lock (game.accounts)
        {
            // The VIP level is written on the server before Give logs in again, so the new session
            // carries it when the VIP shop is opened below.
            game.accounts["shop"].Player["vipLevel"] = 1;
        }
        MainTable main = Give("shop");
        Click(main.btns[4]);
        ShopPanel shop = Wait(() => ShopPanel.Instance);
        // shop0 is read again after later requests, so the assertions on sold and
        // refreshCountToDay rely on the client updating this same object in place.
        GameShop shop0 = GamePlayer.LocalPlayer.Shop0;
        config_shop goods = DataSet.GetShop(shop0.goods[0]);
        int diamond = GamePlayer.LocalPlayer.diamond;
        int held = GamePlayer.LocalPlayer.Package.ItemNumber(goods.itemId);
        // Row 0 of the list corresponds to goods[0], whose price and item are checked after the
        // buy.
        Click(Row(shop.father, 0).btnbuy);
        Assert.Equal(DataSet.text("ui_buy_success_at_store"), Dialog());
        Assert.Equal(diamond - goods.diamond, GamePlayer.LocalPlayer.diamond);
        Assert.Equal(held + goods.number, GamePlayer.LocalPlayer.Package.ItemNumber(goods.itemId));
        Assert.True(shop0.sold[0]);
        Assert.Null(PopBuyPanel.Instance);
        // A refresh costs diamonds and brings goods none of which is sold.
        diamond = GamePlayer.LocalPlayer.diamond;
        Click(shop.refreshbtn);
        // The refresh is confirmed by waiting for refreshCountToDay to reach 1. It costs 50
        // diamonds, and refreshcost then shows 50 as the price of the next refresh.
        RunUntil(() => shop0.refreshCountToDay == 1);
        Assert.Equal(diamond - 50, GamePlayer.LocalPlayer.diamond);
        Assert.DoesNotContain(true, shop0.sold);
        Assert.Equal("50", shop.refreshcost.text);
        Click(shop.backbtn);

        main = Wait(() => MainTable.Instance);
        Click(main.vipshopbtn);
        UIVipShopPanel vip = Wait(() => UIVipShopPanel.Instance);
        // goods[1] matches row 1, which is tapped next.
        goods = DataSet.GetShop(GamePlayer.LocalPlayer.Shop4.goods[1]);
        diamond = GamePlayer.LocalPlayer.diamond;
        Click(Row(vip.father, 1).btnbuy);
        Assert.Equal(DataSet.text("ui_buy_success_at_store"), Dialog());
        Assert.Equal(diamond - goods.diamond, GamePlayer.LocalPlayer.diamond);
        Assert.True(GamePlayer.LocalPlayer.Shop4.sold[1]);
        // What is sold is sold out.
        vip.father.transform.GetChild(1).gameObject.SendMessage("OnClick");
        Assert.Equal(DataSet.text("ui_sale_out"), Dialog());
    }

    [Fact]
    public void TopUpIsRefusedUnpaid()
    {
        MainTable main = PastFirstLevel("unpaid", "Unpaid");
        int diamond = GamePlayer.LocalPlayer.diamond;
        Click(main.topupbtn);
        TopUpPanel panel = Wait(() => TopUpPanel.Instance);
        // The top-up list has one row per entry in DataSet.order, and the first row shows that
        // order's title.
        Assert.Equal(DataSet.order.Count, panel.orderTable.transform.childCount);
        Assert.Equal(DataSet.order[0].title, panel.orderTable.transform.GetChild(0).GetComponent<UIOrder>().cangetdiam.text);
        // AnySDKIAP.Result is at its failing value here, so the payment fails. The dialog text is
        // the fail text with "unpaid" appended.
        Click(panel.orderTable.transform.GetChild(0));
        Assert.Equal(DataSet.text("ui_pay_fail") + "unpaid", Dialog());
        // Ten steps give any late reply time to arrive. Unchanged diamonds and zero PlaceOrder
        // messages at the server show no order was placed.
        for (int i = 0; i < 10; i++)
        {
            EngineLoop.Step();
        }
        Assert.Equal(diamond, GamePlayer.LocalPlayer.diamond);
        Assert.Equal(0, Received(GameWorld.MsgType.eMT_c2s_PlaceOrder));
    }

    [Fact]
    public void PaidTopUpRaisesVipAndTheVipRewardIsClaimedOnce()
    {
        MainTable main = PastFirstLevel("paid", "Paid");
        int diamond = GamePlayer.LocalPlayer.diamond;
        int gold = GamePlayer.LocalPlayer.gold;
        Click(main.topupbtn);
        TopUpPanel panel = Wait(() => TopUpPanel.Instance);
        // Result is a static value shared with every later test. It is set to success only around
        // the tap and put back in finally, even if Click throws.
        anysdk.AnySDKIAP.Result = anysdk.AnySDKIAPStatusCode.PAY_RESULT_SUCCESS;
        try
        {
            Click(panel.orderTable.transform.GetChild(1));
        }
        finally
        {
            anysdk.AnySDKIAP.Result = anysdk.AnySDKIAPStatusCode.PAY_RESULT_FAIL;
        }
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        // Row 1 was tapped, so diamonds rise by order[1].itemNum and pay_item_count[1] counts that
        // purchase.
        Assert.Equal(diamond + DataSet.order[1].itemNum, GamePlayer.LocalPlayer.diamond);
        Assert.Equal(1, GamePlayer.LocalPlayer.vipLevel);
        Assert.Equal(1, GamePlayer.LocalPlayer.pay_item_count[1]);
        Click(panel.vipprizebtn);
        Click(panel.vipgetbtn);
        Assert.Equal(DataSet.text("ui_bss"), Dialog());
        // Claiming the VIP reward adds player_buy_gold_number gold and marks getVipRewardToday.
        Assert.Equal(gold + DataSet.world.player_buy_gold_number, GamePlayer.LocalPlayer.gold);
        Assert.True(GamePlayer.LocalPlayer.getVipRewardToday);
        // A second claim on the same day is refused with the error text.
        Click(panel.vipgetbtn);
        Assert.Equal(DataSet.GetErrorString("error_vip_reward"), Dialog());
    }

    [Fact]
    public void BreakUpEquipmentForKn()
    {
        PastFirstLevel("break", "Break");
        // The account gets two of item 17 (armor) and one of item 15 (a crystal).
        MainTable main = Give("break", 17, 2, 15, 1);
        Click(main.diambtn);
        UIDiamondSystemPanel system = Wait(() => UIDiamondSystemPanel.Instance);
        Click(system.equipbreakupbtn);
        EquipBroken panel = Wait(() => EquipBroken.Instance);
        // Equipment first, then crystals: two armors chosen by holding the entry until all are
        // chosen, and one crystal by a tap.
        GameObject armor = panel.fatheer.transform.GetChild(0).gameObject;
        // Holding the press keeps adding the armor until its counter reads 2/2. The release and
        // click then end the gesture as a real tap would.
        armor.SendMessage("OnPress", true);
        RunUntil(() => armor.GetComponent<EquipToBroken>().num.text == "2/2");
        armor.SendMessage("OnPress", false);
        armor.SendMessage("OnClick");
        panel.fatheer.transform.GetChild(1).gameObject.SendMessage("OnClick");
        // Each item's arg1 names an equipment entry whose kn is summed: twice item 17's value plus
        // once item 15's. The same total appears in the preview, the result dialog, the player's
        // kn and the panel.
        int kn = 2 * DataSet.GetEquip(DataSet.GetItem(17).arg1).kn + DataSet.GetEquip(DataSet.GetItem(15).arg1).kn;
        Assert.Equal(string.Format(DataSet.text("ui_can_get_kn_1"), kn), panel.wouldgetdiamp.text);
        Click(panel.brokenbtn);
        // Breaking up asks for confirmation first; ClickDialog answers it, and the next dialog
        // carries the result.
        Assert.Equal(DataSet.text("ui_OnBroken"), UIDialog.Instance.labelText.text);
        ClickDialog();
        Assert.Equal(string.Format(DataSet.text("ui_broken_success_get_1"), kn), Dialog());
        Assert.Equal(kn, GamePlayer.LocalPlayer.kn);
        Assert.Equal(0, GamePlayer.LocalPlayer.Package.ItemNumber(17));
        Assert.Equal(0, GamePlayer.LocalPlayer.Package.ItemNumber(15));
        Assert.Equal(kn.ToString(), panel.diamp.text);
    }

    [Fact]
    public void DialogOpenedFromADialogsButtonStays()
    {
        // This account is given nothing extra, so the break-up screen has nothing chosen.
        MainTable main = PastFirstLevel("none", "None");
        Click(main.diambtn);
        Click(Wait(() => UIDiamondSystemPanel.Instance).equipbreakupbtn);
        Click(Wait(() => EquipBroken.Instance).brokenbtn);
        // Confirming with nothing chosen opens a new dialog from the first dialog's button. Three
        // iterations later it must still show the "not selected" text.
        ClickDialog();
        EngineLoop.Run(3);
        Assert.Equal(DataSet.text("ui_not_select_eq"), UIDialog.Instance.labelText.text);
    }

    /// <summary>
    /// Taps the laboratory's row of an item.
    /// </summary>
    static void Choose(UILaboratory lab, int id)
    {
        foreach (Transform row in lab.grid.transform)
        {
            // Rows are matched by CallProps.index, the item id, so the grid's order does not
            // matter. The test fails if no row matches.
            if (row.GetComponent<CallProps>().index == id)
            {
                row.gameObject.SendMessage("OnClick");
                EngineLoop.Step();
                return;
            }
        }
        Assert.Fail("no row of item " + id);
    }

    [Fact]
    public void WarehouseUsesAndSellsAndTheLaboratoryCompounds()
    {
        PastFirstLevel("lab", "Lab");
        // Given: two of item 21, twelve of item 18 (alloy) and twenty of item 46 (parts).
        MainTable main = Give("lab", 21, 2, 18, 12, 46, 20);
        GamePackage package = GamePlayer.LocalPlayer.Package;
        int power = GamePlayer.LocalPlayer.power;
        int gold = GamePlayer.LocalPlayer.gold;
        int cards = package.cards.Count;
        Click(main.btns[7]);
        UILaboratory lab = Wait(() => UILaboratory.Instance);
        Click(lab.btntab[0]);
        Choose(lab, 21);
        Click(lab.popstoragepanel.usebtn);
        Assert.Equal(DataSet.text("ui_use_success"), Dialog());
        // Using one of the two item 21 adds its arg2 to power and leaves one.
        Assert.Equal(power + DataSet.GetItem(21).arg2, GamePlayer.LocalPlayer.power);
        Assert.Equal(1, package.ItemNumber(21));
        Choose(lab, 18);
        Click(lab.popstoragepanel.salebtn);
        // One tap on add makes the sale count 2. Gold rises by twice item 18's price, and the 12
        // alloys drop to 10.
        Click(lab.numsetpanel.addbtn);
        Click(lab.numsetpanel.confirmbtn);
        Assert.Equal(DataSet.text("ui_sale_success"), Dialog());
        Assert.Equal(gold + 2 * DataSet.GetItem(18).price, GamePlayer.LocalPlayer.gold);
        Assert.Equal(10, package.ItemNumber(18));

        // Twenty parts of Robot 2 make one.
        Click(lab.btntab[1]);
        // All twenty parts are used up, making one card with base id 2.
        Choose(lab, 46);
        Click(lab.poppartspanel.compoundbtn);
        Assert.Equal(DataSet.GetCard(2).name, Wait(() => PopGetRobotPanel2.Instance).robotname.text);
        Assert.Equal(cards + 1, package.cards.Count);
        Assert.Equal(2, package.cards[cards].baseId);
        Assert.Equal(0, package.ItemNumber(46));
        Click(PopGetRobotPanel2.Instance.btnback);

        // Armor from three alloys: one at once, then as many as the slider chooses.
        Click(lab.btntab[2]);
        // The first compound, confirmed by ClickDialog, makes one armor from three alloys, so the
        // alloys go from 10 to 7.
        Choose(lab, 17);
        Click(lab.popequipmentpanel.compoundbtn);
        ClickDialog();
        Assert.Equal(DataSet.text("ui_compound_success"), Dialog());
        Assert.Equal(1, package.ItemNumber(17));
        Assert.Equal(7, package.ItemNumber(18));
        Choose(lab, 17);
        Click(lab.popequipmentpanel.compoundbtn);
        // The dialog's second button is invoked through its UIEventListener; it opens ItemMixPanel
        // instead of compounding a single armor.
        UIEventListener.Get(UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject).onClick(UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject);
        ItemMixPanel mix = Wait(() => ItemMixPanel.Instance);
        // A slider value of 1 chooses the most that can be made. Seven alloys at three each give
        // two armors, so item 17 goes from 1 to 3 and item 18 from 7 to 1.
        mix.transform.Find("Slider").GetComponent<UISlider>().value = 1f;
        Click(mix.transform.Find("ConfirmBtn"));
        Assert.Equal(DataSet.text("ui_compound_success"), Dialog());
        Assert.Null(ItemMixPanel.Instance);
        Assert.Equal(3, package.ItemNumber(17));
        Assert.Equal(1, package.ItemNumber(18));
    }

    [Fact]
    public void SocketAndRemoveACrystal()
    {
        PastFirstLevel("gem", "Gem");
        lock (game.accounts)
        {
            // The robot wears an armor with a red hole and a blue one (equipping is the factory's).
            ServerPlayer sp = game.accounts["gem"];
            // Slot 3 of the first card's equips, looked up by the card id in the package, is set
            // to item 17 before Give logs in again.
            sp.Get(sp.Package.Get<long[]>("cards")[0]).Get<int[]>("equips")[3] = 17;
        }
        MainTable main = Give("gem", 15, 1, 16, 1);
        GameCard card = GamePlayer.LocalPlayer.Package.cards[0];
        Click(main.diambtn);
        UIDiamondSystemPanel panel = Wait(() => UIDiamondSystemPanel.Instance);
        Click(panel.equipselt[3]);
        // The armor's hole 0 can be tapped and hole 2 cannot.
        Assert.True(panel.holeinfo[0].GetComponent<UIImageButton>().isEnabled);
        Assert.False(panel.holeinfo[2].GetComponent<UIImageButton>().isEnabled);
        panel.holeinfo[0].OnClick();
        PopDiamBag bag = Wait(() => PopDiamBag.Instance);
        // Only the crystals that fit the red hole are offered.
        Assert.Equal(1, bag.father.transform.childCount);
        bag.father.transform.GetChild(0).gameObject.SendMessage("OnClick");
        Assert.Equal(DataSet.text("ui_take_in_success"), Dialog());
        // The slot records the socketed crystal's item id, and the crystal leaves the package.
        Assert.Equal(15, card.slots[3].diamonds[0]);
        Assert.Equal(0, GamePlayer.LocalPlayer.Package.ItemNumber(15));

        panel.holeinfo[0].OnClick();
        bag = Wait(() => PopDiamBag.Instance);
        // The take-out button is enabled only because the hole is now filled.
        Assert.True(bag.diamtoken.isEnabled);
        Click(bag.diamtoken);
        Assert.Equal(DataSet.text("ui_take_out_success"), Dialog());
        Assert.Equal(0, card.slots[3].diamonds[0]);
        Assert.Equal(1, GamePlayer.LocalPlayer.Package.ItemNumber(15));

        // The server checks the hole's type: a red crystal does not go into the blue hole.
        panel.holeinfo[1].OnClick();
        bag = Wait(() => PopDiamBag.Instance);
        // Setting ItemID and calling the delegate directly skips the bag's filtering, so the
        // request for the blue hole reaches the server.
        PopDiamBag.ItemID = 15;
        bag.DelegateDiamOnEquip();
        Assert.Equal(DataSet.GetErrorString("error_hole_type"), Dialog());
        Assert.Equal(0, card.slots[3].diamonds[1]);
        Assert.Equal(1, GamePlayer.LocalPlayer.Package.ItemNumber(15));
    }

    [Fact]
    public void BuyInTheCrystalShopWithKn()
    {
        PastFirstLevel("kn", "Kn");
        MainTable main = Give("kn", GamePlayer.ITEM_ID_KN, 40);
        Click(main.diambtn);
        Click(Wait(() => UIDiamondSystemPanel.Instance).diamshopbtn);
        DiamondShopPanel shop = Wait(() => DiamondShopPanel.Instance);
        GameShop shop5 = GamePlayer.LocalPlayer.Shop5;
        config_shop goods = DataSet.GetShop(shop5.goods[0]);
        // The first goods of Shop5 must be an item of type 5 for this test to hold.
        Assert.Equal(5, DataSet.GetItem(goods.itemId).type);
        Click(Row(shop.father, 0).btnbuy);
        Assert.Equal(DataSet.text("ui_buy_success_at_store"), Dialog());
        // The goods' diamond field is the price, and here it is taken from kn, starting from 40.
        Assert.Equal(40 - goods.diamond, GamePlayer.LocalPlayer.kn);
        Assert.Equal(1, GamePlayer.LocalPlayer.Package.ItemNumber(goods.itemId));
        Assert.Equal((40 - goods.diamond).ToString(), shop.diamp.text);
        // Too little kn for the next crystal.
        Click(Row(shop.father, 1).btnbuy);
        Assert.Equal(DataSet.text("ui_kn_less"), Dialog());
        lock (game.Received)
        {
            // Only one received message carries shop5's ID, so the refused second buy was never
            // sent to the server.
            Assert.Single(game.Received.FindAll(m => m.ID == shop5.GetID()));
        }
    }

    [Fact]
    public void FirstTopUpGiftLeadsToTopUp()
    {
        MainTable main = PastFirstLevel("first", "First");
        // The test waits for difrobotstate to fill before checking the first-top-up button and its
        // mark.
        RunUntil(() => main.difrobotstate.Count > 0);
        Assert.True(main.firsttopupbtn.gameObject.activeSelf);
        Assert.False(main.firsttopupmark.gameObject.activeSelf);
        Click(main.firsttopupbtn);
        UIFirstTopUpPanel panel = Wait(() => UIFirstTopUpPanel.Instance);
        // Nothing paid yet, so no gift is ready.
        Assert.All(panel.getbtn, b => Assert.False(b.isEnabled));
        Click(panel.topupbtn);
        Wait(() => TopUpPanel.Instance);
        // Going to top-up from the gift panel closes the gift panel.
        Assert.Null(UIFirstTopUpPanel.Instance);
    }

    [Fact]
    public void WhatThePlayerCannotPayOrHasBoughtTooOftenIsRefused()
    {
        PastFirstLevel("poor", "Poor");
        // Negative counts take gold and diamonds away; 1000 diamonds remain, as asserted after the
        // VIP refusal.
        MainTable main = Give("poor", GamePlayer.ITEM_GOLD_ID, -50000, GamePlayer.ITEM_DIAMOND_ID, -9000);
        int cards = GamePlayer.LocalPlayer.Package.cards.Count;
        Click(main.btns[3]);
        GainCardPanel panel = Wait(() => GainCardPanel.Instance);
        // Too little gold for ten: the screen offers to buy gold.
        Click(panel.gaincard[1]);
        Assert.Equal(DataSet.text("ui_jb_less_q"), UIDialog.Instance.labelText.text);
        ClickDialog();
        BuyAttentionPanel buy = Wait(() => BuyAttentionPanel.Instance);
        // The VIP multi-draw passes the screen's check of one draw's price; the server refuses it.
        Click(panel.gainbtnforvip);
        Assert.Equal(DataSet.text("ui_研发_高1"), UIDialog.Instance.labelText.text);
        // The dialog's second button is invoked directly to confirm the VIP multi-draw. The server
        // refuses it and adds no card.
        UIEventListener.Get(UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject).onClick(UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject);
        Assert.Equal(DataSet.GetErrorString("error_diamond_not_enough"), Dialog());
        Assert.Equal(cards, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.Equal(1000, GamePlayer.LocalPlayer.diamond);
        // Gold can be bought three times a day at VIP 0.
        for (int i = 0; i < 3; i++)
        {
            Click(buy.btnbuy);
            Assert.Equal(DataSet.text("ui_bss"), Dialog());
        }
        int diamond = GamePlayer.LocalPlayer.diamond;
        Click(buy.btnbuy);
        Assert.Equal(DataSet.GetErrorString("error_buy_count_max"), Dialog());
        Assert.Equal(diamond, GamePlayer.LocalPlayer.diamond);
        // After three purchases the count text reads (0, 3), and the refused fourth took no
        // diamonds.
        Assert.Equal(string.Format(DataSet.text("ui_can_buy_count_2"), 0, 3), buy.buycount.text);
    }
}
