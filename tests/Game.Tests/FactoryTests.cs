/*
 * Exercises the robot factory, handbook, super evolution and pilot screens by clicking through
 * them, then checks both the client's objects and the server's records. Player and Factory build
 * the "ann" role on the server before login and open the screens the tests need. The server
 * account is read under a lock on game.accounts, because it is read from the test thread while the
 * server may be changing it. Most steps follow the same order: click, wait for the reply with
 * Answered, then assert. Error paths read the dialog text and usually close it before the next
 * request is sent.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The robot factory (browse, level up, equip, star, advance, skills), super evolution, the
/// pilots and the handbook, played through the game's screens against the stand-in servers.
/// </summary>
[Collection("EngineLoop")]
public class FactoryTests : ClientTest
{
    /// <summary>
    /// A role past the first level that was given, on the server, a second robot (Robot 2) and
    /// these items, logged in again on the main screen.
    /// </summary>
    MainTable Player(Dictionary<int, int> items, int level = 1)
    {
        // The lambda edits the server player before login. It replaces the cards list with the
        // first card plus the new Robot 2, so the role always ends with exactly two robots, which
        // FactoryTests' count of 2 relies on.
        return PastFirstLevel("ann", "Ann", sp =>
        {
            ServerObject second = game.builder.Card(sp, 2);
            sp.Package["cards"] = new long[] { sp.Package.Get<long[]>("cards")[0], second.id };
            sp.Get(sp.Package.Get<long[]>("cards")[0])["level"] = level;
            foreach (KeyValuePair<int, int> item in items)
            {
                // Counts may be negative. AStarNeedsEnoughSoulStonesAndGold passes -99500 here to
                // lower the role's stock of item 1.
                sp.AddItem(item.Key, item.Value);
            }
        });
    }

    UIFactory Factory(Dictionary<int, int> items, int level = 1)
    {
        MainTable main = Player(items, level);
        // The main screen's btns[6] opens the factory. Wait returns once UIFactory.Instance is
        // set.
        Click(main.btns[6]);
        return Wait(() => UIFactory.Instance);
    }

    /// <summary>
    /// Waits for the reply of the request that showed the waiting screen.
    /// </summary>
    static void Answered()
    {
        // Steps the engine until the waiting screen hides. If it is already hidden, this returns
        // at once without waiting for anything.
        RunUntil(() => !UIWaiting.Instance.gameObject.activeSelf);
    }

    static void CloseDialog()
    {
        // The extra step lets the dialog's close take effect before the test sends its next
        // request or checks UIDialog.Instance again.
        Click(UIDialog.Instance);
        EngineLoop.Step();
    }

    static void Press(Component button, bool down)
    {
        // Calls the listener's onPress handler directly, so a true call followed by a false call
        // acts as holding and then releasing the button. The exp buttons feed items for as long as
        // they are held.
        UIEventListener.Get(button.gameObject).onPress(button.gameObject, down);
    }

    ServerObject ServerCard(int index)
    {
        lock (game.accounts)
        {
            ServerPlayer sp = game.accounts["ann"];
            // Takes the card id at that index from the server's cards list and resolves it to its
            // object. Index 0 is the first robot and 1 is Robot 2.
            return sp.Get(sp.Package.Get<long[]>("cards")[index]);
        }
    }

    int ServerItem(int id)
    {
        lock (game.accounts)
        {
            return game.accounts["ann"].Item(id);
        }
    }

    [Fact]
    public void FactoryBrowsesTheRobotsWithTheirStats()
    {
        UIFactory factory = Factory(new Dictionary<int, int>());
        Assert.Equal(2, factory.robotObj.Count);
        Assert.Equal("Robot 1", factory.name.text);
        Assert.Equal("HP 300", factory.hp.text);
        Assert.True(factory.rightbtn.gameObject.activeSelf);
        // The first robot is shown first, so only the right arrow is visible. At the last robot
        // the right arrow hides, as checked after the click.
        Assert.False(factory.leftbtn.gameObject.activeSelf);
        Click(factory.rightbtn);
        Assert.Equal("Robot 2", factory.name.text);
        Assert.False(factory.rightbtn.gameObject.activeSelf);
        Click(factory.btn5);
        Assert.Equal("\na super robot", factory.robotintroduces.text);
        // The shown power figure must equal the card's own fc(). The map's attacker must hold the
        // same card object that is selected.
        Assert.Equal(factory.card.fc(), factory.fightnum.number);
        Assert.Equal(factory.card, ((GameCharactor)((GameMapFactory)GameMap.Instance).attacker).card);
        Click(factory.btnback);
        Wait(() => MainTable.Instance);
    }

    [Fact]
    public void HoldingAnExpItemFeedsItUntilReleased()
    {
        UIFactory factory = Factory(new Dictionary<int, int> { { 42, 5 } });
        Click(factory.btn1);
        RobotUpLvPanel panel = Wait(() => factory.uplvpanel.gameObject.activeSelf ? factory.uplvpanel : null);
        Press(panel.btnuse[0], true);
        // Eighteen frames of holding feed two items here. Changing this frame count changes the
        // expected level, exp and items left (5 - 2 = 3).
        EngineLoop.Run(18);
        Press(panel.btnuse[0], false);
        Answered();
        // Two items of 100 exp: level 1 takes 50, level 2 100, and level 3 has 50 of its 150.
        Assert.Equal(3, factory.card.level());
        Assert.Equal(50, factory.card.exp);
        Assert.Equal(3, ServerCard(0).Int("level"));
        Assert.Equal(50, ServerCard(0).Int("exp"));
        // The server's stock confirms that only the two fed items were spent, with the panel's
        // count agreeing.
        Assert.Equal(3, ServerItem(42));
        Assert.Equal("3", panel.pillnum[0].text);
        Assert.Equal(3, panel.level.number);
        Assert.Null(UIDialog.Instance);
    }

    [Fact]
    public void LevelUpNeedsTheItemAndStopsAtTheMaxLevel()
    {
        UIFactory factory = Factory(new Dictionary<int, int> { { 43, 1 } });
        Click(factory.btn1);
        RobotUpLvPanel panel = Wait(() => factory.uplvpanel.gameObject.activeSelf ? factory.uplvpanel : null);
        // GuideUseExp sends a use request for an item the role lacks. The server refuses it with
        // error_item_not_enough, and the level stays at 1.
        panel.GuideUseExp();
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_item_not_enough"), UIDialog.Instance.labelText.text);
        Assert.Equal(1, factory.card.level());
        CloseDialog();

        // These values are forced on the client card only. The press and release that follow are
        // refused locally with the max-level text and no request is sent, so there is no Answered
        // call and item 43 is still 1 on the server.
        factory.card._level = 20;
        factory.card.exp = 2000;
        Press(panel.btnuse[1], true);
        Press(panel.btnuse[1], false);
        Assert.Equal(DataSet.text("ui_max_lv"), UIDialog.Instance.labelText.text);
        Assert.Equal(1, ServerItem(43));
    }

    /// <summary>
    /// Opens the slot's list and taps the row of that item.
    /// </summary>
    static PopPanel ChooseEquipment(RobotEquipPanel panel, int slot, int item)
    {
        Click(panel.equipimage[slot]);
        PopPanel pop = Wait(() => PopPanel.Instance);
        // SendMessage invokes the row's OnClick handler. If no row has that item index, Find
        // returns null and this line throws.
        pop.eqobj.Find(e => e.index == item).gameObject.SendMessage("OnClick");
        return pop;
    }

    [Fact]
    public void EquipmentIsPutOnReplacedAndTakenOff()
    {
        UIFactory factory = Factory(new Dictionary<int, int> { { 48, 1 }, { 50, 1 } });
        Click(factory.btn3);
        RobotEquipPanel panel = Wait(() => factory.equippanel.gameObject.activeSelf ? factory.equippanel : null);
        int atk = factory.card.atk();
        Click(ChooseEquipment(panel, 0, 48).btnequip);
        Answered();
        Assert.Equal(48, factory.card.GetEquipID(0));
        // The equipment adds 50 to atk. The label shows the total followed by the bonus in green,
        // and the server stock of item 48 drops to 0.
        Assert.Equal(atk + 50, factory.card.atk());
        Assert.Equal("ATK 60[00ff00]+50", factory.atk.text);
        Assert.Equal(0, ServerItem(48));
        Assert.Null(PopPanel.Instance);

        Click(ChooseEquipment(panel, 0, 50).btnequip);
        // Choosing an item for an occupied slot opens a confirmation that names the item already
        // worn. After confirming, the old item 48 returns to stock and the bonus becomes +20.
        PopReplacePanel replace = Wait(() => PopReplacePanel.Instance);
        Assert.Equal("beam sword", replace.oldname.text);
        Click(replace.confirm);
        Answered();
        Assert.Equal(50, factory.card.GetEquipID(0));
        Assert.Equal(atk + 20, factory.card.atk());
        Assert.Equal(1, ServerItem(48));
        Assert.Null(PopReplacePanel.Instance);

        Click(panel.equipimage[0]);
        PopPanel pop = Wait(() => PopPanel.Instance);
        // Tapping the equipped entry and then the equip button takes the item off. The server's
        // four slots all become 0, item 50 goes back to stock, and the label loses its bonus.
        Click(pop.equipedbtn);
        Click(pop.btnequip);
        Answered();
        Assert.Equal(0, factory.card.GetEquipID(0));
        Assert.Equal(new[] { 0, 0, 0, 0 }, ServerCard(0).Get<int[]>("equips"));
        Assert.Equal(1, ServerItem(50));
        Assert.Equal("ATK 60", factory.atk.text);
    }

    [Fact]
    public void EquipmentAboveTheRobotsLevelIsRefused()
    {
        UIFactory factory = Factory(new Dictionary<int, int> { { 49, 1 } });
        Click(factory.btn3);
        RobotEquipPanel panel = Wait(() => factory.equippanel.gameObject.activeSelf ? factory.equippanel : null);
        PopPanel pop = ChooseEquipment(panel, 1, 49);
        // The beyond-level mark is shown, yet the request is still sent. The server refuses it,
        // leaving the slot empty and item 49 in stock.
        Assert.True(pop.eqobj[0].beyondlv.gameObject.activeSelf);
        Click(pop.btnequip);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_equip_level"), UIDialog.Instance.labelText.text);
        Assert.Equal(0, factory.card.GetEquipID(1));
        Assert.Equal(1, ServerItem(49));

        // Another slot tapped while the list is open opens its own list, which stays.
        Click(panel.equipimage[0]);
        // One step lets the newly tapped slot open its own list, replacing the earlier PopPanel
        // instance.
        EngineLoop.Step();
        Assert.NotNull(PopPanel.Instance);
        Assert.NotSame(pop, PopPanel.Instance);
    }

    RobotEvolvePanel Evolve(UIFactory factory)
    {
        Click(factory.btn2);
        return Wait(() => factory.evolovepanel.gameObject.activeSelf ? factory.evolovepanel : null);
    }

    [Fact]
    public void StarsTakeSoulStonesAndGoldAndAdvancingGivesStones()
    {
        UIFactory factory = Factory(new Dictionary<int, int> { { 45, 5 }, { 51, 1 }, { 52, 1 } });
        RobotEvolvePanel panel = Evolve(factory);
        // Soul stones held over those needed for the next star. After the star, the 5 stones are
        // spent and the next star asks for 10.
        Assert.Equal("5/5", panel.ssnum.text);
        int hp = factory.card.maxhp();
        Click(panel.starbtn);
        Answered();
        Assert.Equal(2, factory.card.star());
        Assert.Equal(2, ServerCard(0).Int("star"));
        Assert.True(factory.stars[1].activeSelf);
        Assert.True(factory.card.maxhp() > hp);
        // Gold falls from 100000 to 99000, so a star costs 1000 here. Advancing then costs 2000
        // more (97000), spends item 51 and brings the stones to 10/10.
        Assert.Equal("99000", factory.gold.text);
        Assert.Equal("0/10", panel.ssnum.text);
        RobotComparison comparison = Wait(() => RobotComparison.Instance);
        // The comparison shows the new max HP in green beside the old value.
        Assert.Equal("[00ff00]" + factory.card.maxhp(), comparison.hp[1].text);
        Assert.Equal(hp.ToString(), comparison.hp[0].text);
        Click(comparison.backbtn);

        Click(panel.advancebtn);
        Answered();
        Assert.Equal(0, ServerItem(51));
        Assert.Equal("10/10", panel.ssnum.text);
        Assert.Equal("97000", factory.gold.text);
    }

    [Fact]
    public void AStarNeedsEnoughSoulStonesAndGold()
    {
        // 4 stones is one short of the 5 needed, and 100000 - 99500 = 500 gold is below the 1000 a
        // star costs. The first reply names the items, so stones are checked before gold.
        UIFactory factory = Factory(new Dictionary<int, int> { { 45, 4 }, { 1, -99500 } });
        RobotEvolvePanel panel = Evolve(factory);
        Click(panel.starbtn);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_item_not_enough"), UIDialog.Instance.labelText.text);
        CloseDialog();
        lock (game.accounts)
        {
            // One more stone clears the item check, leaving only the gold check to fail. The
            // failed request spends nothing: the star stays at 1 and there are still 5 stones.
            game.accounts["ann"].AddItem(45, 1);
        }
        Click(panel.starbtn);
        Answered();
        Assert.Equal(DataSet.text("error_gold_not_enough"), UIDialog.Instance.labelText.text);
        Assert.Equal(1, factory.card.star());
        Assert.Equal(5, ServerItem(45));
    }

    [Fact]
    public void SkillsTakeSkillPointsUpToTheRobotsLevel()
    {
        // The robot is at level 3, which caps its skills. The role starts with no skill points, so
        // the first level-up is refused.
        UIFactory factory = Factory(new Dictionary<int, int>(), 3);
        Click(factory.btn4);
        RobotSkillPanel panel = Wait(() => factory.robotskill.gameObject.activeSelf ? factory.robotskill : null);
        Assert.Equal("Skill 1", panel.skillname[0].text);
        Click(panel.btnup[0]);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_skill_point_not_enough"), UIDialog.Instance.labelText.text);
        CloseDialog();

        // The reset costs 50 diamonds and leaves 10 skill points. Each level-up then costs one
        // point and 100 gold.
        Click(panel.resetbtn);
        Answered();
        Assert.Equal("10", panel.skillpoint.text);
        Assert.Equal(10000 - 50, GamePlayer.LocalPlayer.diamond);
        Click(panel.btnup[0]);
        Answered();
        Assert.Equal("2", panel.skilllevel[0].text);
        Assert.Equal("9", panel.skillpoint.text);
        Assert.Equal(100000 - 100, GamePlayer.LocalPlayer.gold);
        Click(panel.btnup[0]);
        Answered();
        Assert.Equal("3", panel.skilllevel[0].text);
        // The skill is now at 3, the robot's level, so this level-up is refused with
        // error_skill_max_level, and the server record stays at 3.
        Click(panel.btnup[0]);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_skill_max_level"), UIDialog.Instance.labelText.text);
        lock (game.accounts)
        {
            Assert.Equal(3, game.accounts["ann"].Get(ServerCard(0).Link("skill1")).Int("level"));
        }
    }

    [Fact]
    public void TheHandbookListsEveryRobotAndShowsOne()
    {
        MainTable main = Player(new Dictionary<int, int>());
        Click(main.handbookbtn);
        UIHandBookPanel book = Wait(() => UIHandBookPanel.Instance);
        // Three robots are listed. Only those the role owns show the gained mark, so the first row
        // has it and the third does not.
        Assert.Equal(3, book.rows.Count);
        Assert.True(book.rows[0].gained_mark.gameObject.activeSelf);
        Assert.False(book.rows[2].gained_mark.gameObject.activeSelf);
        book.rows[2].gameObject.SendMessage("OnClick");
        HandBookDetailPanel detail = Wait(() => HandBookDetailPanel.Instance);
        Assert.Equal("Robot 3", detail.robotname.text);
        Assert.Equal("Pilot 3", detail.politname.text);
        Assert.Equal("Skill 9", detail.wskillname[1].text);
        Assert.Equal("HP 1500[00ff00](60)", detail.hp.text);
        // Waits until the robot's model has been placed under the actor root.
        RunUntil(() => UIActorModle.Instance.ActorRoot.childCount == 1);
        Click(detail.backbtn);
        Click(book.btnback);
        Wait(() => MainTable.Instance);
    }

    UIPanelSuperEvolution SuperEvolution()
    {
        MainTable main = Player(new Dictionary<int, int>());
        Click(main.handbookbtn);
        Click(Wait(() => UIHandBookPanel.Instance).btnsuperevolution);
        return Wait(() => UIPanelSuperEvolution.Instance);
    }

    [Fact]
    public void SuperEvolutionTurnsTheMaterialIntoANewRobotOrItsStones()
    {
        // Robot 2 is the material for Robot 3. Only one material slot is in use.
        UIPanelSuperEvolution panel = SuperEvolution();
        Assert.Equal("Robot 3", panel.target_name.text);
        Assert.True(panel.material_cards[0].gameObject.activeSelf);
        Assert.False(panel.material_cards[1].gameObject.activeSelf);
        Click(panel.btnSuperEvolution.transform);
        Answered();
        PopGetRobotPanel2 got = Wait(() => PopGetRobotPanel2.Instance);
        Assert.Equal("Robot 3", got.robotname.text);
        Assert.False(got.havetips.activeSelf);
        List<GameCard> cards = GamePlayer.LocalPlayer.Package.cards;
        // The material card is consumed and the new robot is added, and the evolution costs 100000
        // - 90000 = 10000 gold.
        Assert.Equal(new[] { 1, 5 }, cards.ConvertAll(c => c.baseId).ToArray());
        Assert.Equal(90000, GamePlayer.LocalPlayer.gold);
        Click(got.btnback);

        // With the material gone, a second attempt is refused with error_card_material.
        Click(panel.btnSuperEvolution.transform);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_card_material"), UIDialog.Instance.labelText.text);
        CloseDialog();

        lock (game.accounts)
        {
            ServerPlayer sp = game.accounts["ann"];
            ServerObject again = game.builder.Card(sp, 2);
            // Appends a fresh Robot 2 to the server's cards. Changed and Push then send the
            // changed package to the client, which RunUntil waits for.
            sp.Package["cards"] = new List<long>(sp.Package.Get<long[]>("cards")) { again.id }.ToArray();
            sp.Changed(sp.Package);
            game.Push(sp, 0, -1, null);
        }
        RunUntil(() => GamePlayer.LocalPlayer.Package.cards.Count == 3);
        // The role already owns Robot 3, so this run gives 10 of item 47 instead of a robot. The
        // tip shows, and the material is consumed, so the card count goes from 3 to 2.
        Click(panel.btnSuperEvolution.transform);
        Answered();
        Assert.True(PopGetRobotPanel2.Instance.havetips.activeSelf);
        Assert.Equal("10", PopGetRobotPanel2.Instance.stonenum.text);
        Assert.Equal(2, GamePlayer.LocalPlayer.Package.cards.Count);
        Assert.Equal(10, GamePlayer.LocalPlayer.Package.ItemNumber(47));
    }

    ServerObject ServerPlayerObject(long id)
    {
        lock (game.accounts)
        {
            return game.accounts["ann"].Get(id);
        }
    }

    ServerObject ServerDriver()
    {
        lock (game.accounts)
        {
            return game.accounts["ann"].Get(ServerCard(0).Link("driver"));
        }
    }

    [Fact]
    public void PilotsTrainLearnSkillsAndArePromoted()
    {
        // One of item 53 is enough for a single promotion, so the second promotion is refused.
        MainTable main = Player(new Dictionary<int, int> { { 53, 1 } });
        Click(main.pilotsbtn);
        UIPilotPanel panel = Wait(() => UIPilotPanel.Instance);
        Assert.Equal(2, panel.rows.Count);
        Assert.Equal("Pilot 1", panel.pilotname.text);
        Assert.Equal("Ensign", panel.degreename.text);
        // Gold training costs 1000. The trained tp_hit_plus is pending on the server until it is
        // saved.
        Click(panel.btngoldtrain);
        Answered();
        Assert.Equal(99000, GamePlayer.LocalPlayer.gold);
        Assert.Equal(ServerDriver().Int("tp_hit_plus"), panel.pilot.tp_hit_plus);
        // Saving applies the trained value to hit_plus and clears the pending figure. hit() then
        // reads as ten times hit_plus.
        Click(panel.btnsave);
        Answered();
        Assert.Equal("0", panel.trains[2].text);
        Assert.Equal(ServerDriver().Int("hit_plus").ToString(), panel.attributes[2].text);
        Assert.Equal(ServerDriver().Int("hit_plus") * 10, panel.pilot.hit());

        Assert.False(panel.pilot.skill2().learn());
        // The second skill starts unlearned, and this button teaches it.
        Click(panel.btnskillup[1]);
        Answered();
        Assert.True(panel.pilot.skill2().learn());
        Assert.Equal("Skill 6", panel.skillname[1].text);

        Click(panel.btnpromote);
        Answered();
        Assert.Equal("Lieutenant", panel.degreename.text);
        Assert.Equal(2, ServerDriver().Int("level"));
        Click(panel.btnpromote);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_item_not_enough"), UIDialog.Instance.labelText.text);
        Assert.Equal(2, panel.pilot.level);
    }

    [Fact]
    public void FactorysPlusButtonsBuyGoldAndLeadToTheTopUp()
    {
        UIFactory factory = Factory(new Dictionary<int, int>());
        int gold = GamePlayer.LocalPlayer.gold;
        Click(factory.addgold);
        BuyAttentionPanel buy = Wait(() => BuyAttentionPanel.Instance);
        Assert.Equal(string.Format(DataSet.text("ui_cost_get_jb_2"), DataSet.world.player_buy_gold_cost, DataSet.world.player_buy_gold_number), buy.describe.text);
        // The gold bought shows on the factory at once.
        Click(buy.btnbuy);
        Answered();
        Assert.Equal((gold + DataSet.world.player_buy_gold_number).ToString(), factory.gold.text);
        Assert.Equal(GamePlayer.LocalPlayer.diamond.ToString(), factory.diamond.text);
        CloseDialog();
        Click(buy.btnback);

        // The top-up opens in the main scene, over the main screen its back button returns to.
        Click(factory.adddiamond);
        Wait(() => TopUpPanel.Instance);
        Assert.Null(UIFactory.Instance);
        Assert.NotNull(MainTable.Instance);
    }

    [Fact]
    public void APilotBreaksThroughWhenItsConditionsAreMet()
    {
        // Sets the conditions the break-through checks: star 6, pilot level 3, second skill
        // learned, and two of item 54.
        MainTable main = PastFirstLevel("ann", "Ann", sp =>
        {
            ServerObject card = sp.Get(sp.Package.Get<long[]>("cards")[0]);
            card["star"] = 6;
            ServerObject driver = sp.Get(card.Link("driver"));
            driver["level"] = 3;
            sp.Get(driver.Link("skill2"))["learn"] = true;
            sp.AddItem(54, 2);
        });
        Click(main.pilotsbtn);
        UIPilotPanel panel = Wait(() => UIPilotPanel.Instance);
        Click(panel.btnbreak);
        UIDiverBreakThroughPanel tupo = Wait(() => UIDiverBreakThroughPanel.Instance);
        Assert.True(tupo.DiamondShopBtn.isEnabled);
        // The break-through spends one item 54 and replaces the pilot's first skill with base 11,
        // on both the client and the server.
        Click(tupo.DiamondShopBtn);
        Answered();
        Assert.Equal(DataSet.text("ui_Tupo_good"), UIDialog.Instance.labelText.text);
        Assert.Equal("Skill 11", panel.pilot.skill1().name());
        Assert.Equal(11, ServerPlayerObject(ServerDriver().Link("skill1")).Int("baseId"));
        Assert.Equal(1, ServerItem(54));

        // Once a pilot: a second break-through is refused and takes no core.
        CloseDialog();
        Click(panel.btnbreak);
        tupo = Wait(() => UIDiverBreakThroughPanel.Instance);
        Click(tupo.DiamondShopBtn);
        Answered();
        Assert.Equal(DataSet.GetErrorString("error_tupo_condition"), UIDialog.Instance.labelText.text);
        Assert.Equal(1, ServerItem(54));
    }
}
