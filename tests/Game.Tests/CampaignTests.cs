using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The campaign map (J4 past level 1): chapters and gates, the level popup and its team (J40), and
/// the novice guide (J45).
/// </summary>
[Collection("EngineLoop")]
public class CampaignTests : ClientTest
{
    /// <summary>
    /// A role past level 1 at the given player level, with a second robot, on the main screen.
    /// </summary>
    MainTable Role(string account, int level)
    {
        PastFirstLevel(account, account);
        lock (game.accounts)
        {
            ServerPlayer sp = game.accounts[account];
            sp.Player["level"] = level;
            ServerObject card = game.builder.Card(sp, 2);
            sp.Package["cards"] = new long[] { sp.Package.Get<long[]>("cards")[0], card.id };
        }
        NewClient();
        LogIn(account, "pw");
        return Wait(() => MainTable.Instance);
    }

    static UIFighting OpenMap(MainTable main)
    {
        Click(main.btns[1]);
        return Wait(() => UIFighting.Instance);
    }

    static PopFightPanel OpenGate(UIFighting map, int gate)
    {
        map.gateObj[gate].OnClick();
        return Wait(() => PopFightPanel.Instance);
    }

    List<T> Sent<T>(long id, int type)
    {
        lock (game.Received)
        {
            return game.Received.FindAll(m => m.ID == id && m.Type == type).ConvertAll(m => m.BodyToObject<T>());
        }
    }

    [Fact]
    public void AGatePastTheFirstEntersWithTheSavedTeam()
    {
        MainTable main = Role("cat", 1);
        long first = GamePlayer.LocalPlayer.Package.cards[0].GetID();
        long second = GamePlayer.LocalPlayer.Package.cards[1].GetID();
        UIFighting map = OpenMap(main);

        CallChapter[] chapters = map.chapterroot.GetComponentsInChildren<CallChapter>(true);
        Assert.Equal(2, chapters.Length);
        Assert.Equal("Chapter 1", chapters[0].chaptername.text);
        Assert.Equal("1-2", map.gateObj[1].chapter.text);
        Assert.Equal("Power 6", map.gateObj[1].powerneed.text);
        // Level 1 is cleared with three stars, level 2 is the next to play, level 3 is locked.
        Assert.True(map.gateObj[0].state[1].gameObject.activeSelf);
        Assert.True(map.gateObj[0].star[2].gameObject.activeSelf);
        Assert.True(map.gateObj[1].state[0].gameObject.activeSelf);
        Assert.False(map.gateObj[2].state[0].gameObject.activeSelf);
        map.gateObj[2].OnClick();
        EngineLoop.Step();
        Assert.Null(PopFightPanel.Instance);

        // The team: the second robot in, the first out, saved on the way back.
        PopFightPanel pop = OpenGate(map, 1);
        Assert.Equal("6", pop.power.text);
        Assert.True(pop.kuang[0].gameObject.activeSelf);
        ((CallRobot)pop.robotObj[1]).OnClick();
        Assert.Equal(second, pop.rtid[1]);
        Click(pop.robotset[0]);
        Assert.False(pop.kuang[0].gameObject.activeSelf);
        Click(pop.btnback);
        RunUntil(() => PopFightPanel.Instance == null);
        Assert.Equal(new long[] { 0, second, 0, 0, 0, 0 }, game.accounts["cat"].Player.Get<long[]>("groups"));

        // After a new login the saved team fills the popup and enters level 2.
        NewClient();
        LogIn("cat", "pw");
        map = OpenMap(Wait(() => MainTable.Instance));
        pop = OpenGate(map, 1);
        Assert.Equal(0, pop.rtid[0]);
        Assert.Equal(second, pop.rtid[1]);
        int entered = Received(GameWorld.MsgType.eMT_c2s_EnterLevel);
        Click(pop.btnfight);
        RunUntil(() => Received(GameWorld.MsgType.eMT_c2s_EnterLevel) > entered);
        GameWorld.Msg_c2s_EnterLevel enter = Sent<GameWorld.Msg_c2s_EnterLevel>(1, (int)GameWorld.MsgType.eMT_c2s_EnterLevel)[entered];
        Assert.Equal(2, enter.levelId);
        Assert.Equal(new long[] { 0, second, 0, 0, 0, 0 }, enter.group);
        Assert.NotEqual(first, second);
    }

    [Fact]
    public void ChaptersOpenByLevelAndEliteGatesAfterTheNormalOnes()
    {
        UIFighting map = OpenMap(Role("dan", 1));
        CallChapter[] chapters = map.chapterroot.GetComponentsInChildren<CallChapter>(true);
        Assert.Equal("[ff0000]Opens at level 2", chapters[1].chaptername.text);
        chapters[1].OnClick();
        Assert.Equal(1, map.gateObj[0].lvid);
        Assert.Equal(1, map.currentcp);
        // Chapter 1's elite gates wait for its last normal one.
        Click(map.elitebtn);
        Assert.Equal(4, map.gateObj[0].lvid);
        Assert.False(map.gateObj[0].state[0].gameObject.activeSelf);
        map.gateObj[0].OnClick();
        EngineLoop.Step();
        Assert.Null(PopFightPanel.Instance);

        lock (game.accounts)
        {
            ServerObject p = game.accounts["dan"].Player;
            p["level"] = 2;
            p.Get<int[]>("score")[1] = p.Get<int[]>("score")[2] = 1;
        }
        NewClient();
        LogIn("dan", "pw");
        map = OpenMap(Wait(() => MainTable.Instance));
        // The newest level, 2-1, is in chapter 2, open at level 2.
        Assert.Equal(7, map.gateObj[0].lvid);
        Assert.Equal("Chapter 2", map.chapterroot.GetComponentsInChildren<CallChapter>(true)[1].chaptername.text);
        map.chapterroot.GetComponentsInChildren<CallChapter>(true)[0].OnClick();
        Click(map.elitebtn);
        Assert.True(map.gateObj[0].state[0].gameObject.activeSelf);
        Assert.Equal("3 left", map.gateObj[0].fighttimes.text);
        Assert.Equal("8", OpenGate(map, 0).power.text);
    }

    [Fact]
    public void AnEmptyTeamIsRefusedAndNothingIsEntered()
    {
        PopFightPanel pop = OpenGate(OpenMap(Role("fay", 1)), 1);
        int entered = Received(GameWorld.MsgType.eMT_c2s_EnterLevel);
        Click(pop.robotset[0]);
        Click(pop.btnfight);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal("No robot in the team", UIDialog.Instance.labelText.text);
        Assert.Same(pop, PopFightPanel.Instance);
        Assert.Equal(entered, Received(GameWorld.MsgType.eMT_c2s_EnterLevel));
        Assert.NotEqual(0, game.accounts["fay"].Player.Get<long[]>("groups")[0]);
    }

    [Fact]
    public void FromTheArenaTheTeamIsSavedAsTheArenaTeam()
    {
        Role("gus", 1);
        UIJJC.Open();
        PopSetGroupPanel pop = Wait(() => PopSetGroupPanel.Open(0));
        long second = GamePlayer.LocalPlayer.Package.cards[1].GetID();
        ((CallRobot)pop.robotObj[1]).OnClick();
        Click(pop.btnback);
        RunUntil(() => PopSetGroupPanel.Instance == null);
        ServerPlayer sp = game.accounts["gus"];
        Assert.Equal(second, sp.Get(sp.Player.Link("ArenaMember")).Get<long[]>("cards")[1]);
        Assert.Equal(0, sp.Player.Get<long[]>("groups")[1]);
    }

    [Fact]
    public void AFinishedGuideIsNotShownAgain()
    {
        // The campaign guide waits for level 2.
        Role("hal", 2);
        UIPanelGuide guide = Wait(() => UIPanelGuide.Instance);
        Assert.Equal(1, guide.guide_id);
        Assert.Equal("Tap the campaign button to open the chapter map.", guide.text.text);
        Click(guide.btnnext);
        Assert.Equal("Tap a gate, set your team and tap Fight.", guide.text.text);
        Click(guide.btnnext);
        RunUntil(() => UIPanelGuide.Instance == null);
        Assert.True(GamePlayer.LocalPlayer.guides[0]);

        NewClient();
        LogIn("hal", "pw");
        Wait(() => MainTable.Instance);
        for (int i = 0; i < 10; i++)
        {
            EngineLoop.Step();
        }
        Assert.Null(UIPanelGuide.Instance);
    }
}
