/*
 * Drives the alliance screen through the engine loop while other players act as raw Peer clients
 * sending server messages, and checks that what one side does shows up on the other. Helpers open
 * and reopen the screen, find rows by a prefix plus an id, read row labels, tap widgets and
 * confirm dialogs against localized text. World messages go to object 1 and union messages to the
 * union's id, as every Ask and Error call shows. Steps depend on order: a union must exist and
 * hold members before notice, gold, mercenaries or lands are tried.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The alliance screen (J29), its mercenaries (J30) and lands (J31), with the other players as raw
/// clients speaking the frames on the same server.
/// </summary>
[Collection("EngineLoop")]
public class UnionTests : ClientTest
{
    /// <summary>
    /// Waits for the screen instance, then until the waiting overlay is gone or hidden, so the next
    /// click does not land while a request is still pending.
    /// </summary>
    UIUnion OpenUnion(MainTable main)
    {
        Click(main.btns[11]);
        UIUnion u = Wait(() => UIUnion.Instance);
        RunUntil(() => UIWaiting.Instance == null || !UIWaiting.Instance.gameObject.activeInHierarchy);
        return u;
    }

    /// <summary>
    /// Reopening builds a new screen, so callers must replace their reference with the returned
    /// one; the leader test does this so that the member's application row can appear.
    /// </summary>
    UIUnion Reopen(UIUnion u)
    {
        Click(u.btnback);
        return OpenUnion(Wait(() => MainTable.Instance));
    }

    static GameObject Row(string name)
    {
        // Returns null until the row is built, which is why callers poll it inside RunUntil before
        // tapping.
        return GameObject.Find(name);
    }

    static string Text(GameObject row, string label)
    {
        // A row without the named child throws here rather than returning null, failing the test
        // at this point.
        return row.transform.Find(label).GetComponent<UILabel>().text;
    }

    static void Tap(GameObject go)
    {
        // Calls the registered click handler directly instead of simulating a touch on the widget.
        UIEventListener.Get(go).onClick(go);
    }

    void Dialog(string text)
    {
        // The expected text comes from the DataSet key, so the check follows the localized string;
        // the tap closes the dialog, and the step lets that take effect before the next action.
        Assert.Equal(DataSet.text(text), Wait(() => UIDialog.Instance).labelText.text);
        Tap(UIDialog.Instance.gameObject);
        EngineLoop.Step();
    }

    /// <summary>
    /// The leader on the screen, the member on the wire: create, find, apply and accept, notice,
    /// union chat, promotion, gold, a lent mech hired for a level, war on a land, leave and disband.
    /// </summary>
    [Fact]
    public void LeaderRunsTheUnion()
    {
        UIUnion u = OpenUnion(PastFirstLevel("lead", "Leader"));
        // Read before creating, so the creation cost can be checked afterwards.
        int gold = GamePlayer.LocalPlayer.gold;
        u.nameinput.value = "Iron";
        u.declarationinput.value = "steel";
        Click(u.btncreate);
        RunUntil(() => u.unionpart.activeSelf && u.mypost.text == "Commander");
        Assert.Equal("Iron", u.unionname.text);
        // Creating the union took 10000 gold from the leader.
        Assert.Equal(gold - 10000, GamePlayer.LocalPlayer.gold);

        using (Peer member = new Peer(game, "mem", "Member"))
        {
            GameWorld.Msg_c2s_SearchUnion search = new GameWorld.Msg_c2s_SearchUnion();
            search.unionId = GameUnion.Instance.guid;
            GameWorld.Msg_s2c_SearchUnionAck found = member.Ask<GameWorld.Msg_s2c_SearchUnionAck>(1, (int)GameWorld.MsgType.eMT_c2s_SearchUnion, search);
            Assert.Equal("Iron", found.union.name);
            GameWorld.Msg_c2s_JoinUnion join = new GameWorld.Msg_c2s_JoinUnion();
            join.unionId = found.union.id;
            // An empty string from Error means the server accepted the request.
            Assert.Equal("", member.Error(1, (int)GameWorld.MsgType.eMT_c2s_JoinUnion, join));

            u = Reopen(u);
            RunUntil(() => Row("ask" + member.player.Player.id) != null);
            Tap(Row("ask" + member.player.Player.id));
            Click(u.btnaccept);
            RunUntil(() => u.members.Length == 2);
            // Kept for the later messages that are addressed to the union itself.
            long union = GameUnion.Instance.GetID();
            // The member's socket must receive the union object, proving the acceptance was pushed
            // to it.
            member.Until(m => m.Type == (int)GamePlayer.MsgType.eMT_s2c_CreateObject && m.Body.Contains("Iron"));

            u.noticeinput.value = "war at dawn";
            Click(u.btnnotice);
            RunUntil(() => u.unionnotice.text == "war at dawn");
            member.Until(m => m.Type == (int)GamePlayer.MsgType.eMI_s2c_SyncObject && m.Body.Contains("war at dawn"));
            GameWorld.Msg_c2s_Chat chat = new GameWorld.Msg_c2s_Chat();
            chat.channel = (int)GameWorld.ChannelType.Union;
            chat.content = "at dawn";
            Assert.Equal(chat.channel, member.Ask<GameWorld.Msg_s2c_Chat>(1, (int)GameWorld.MsgType.eMT_c2s_Chat, chat).channel);
            // The member's chat must reach the leader's union channel list under the member's
            // name.
            RunUntil(() => PopCommunicationPanel.unioncommunicatelist.Exists(c => c.name == "Member" && c.content == "at dawn"));

            Tap(Row("member" + member.player.Player.id));
            Click(u.btnposup);
            // A new member is a Soldier, as the member test shows; one step up makes them a
            // Captain.
            RunUntil(() => Text(Row("member" + member.player.Player.id), "info").StartsWith("Captain"));

            GameUnion.Msg_c2s_ChangeGold donate = new GameUnion.Msg_c2s_ChangeGold();
            donate.save = true;
            donate.gold = 1500;
            // The union started with no gold, so after 1500 is donated the reply's total is also
            // 1500.
            Assert.Equal(1500, member.Ask<GameUnion.Msg_s2c_ChangeGoldAck>(union, (int)GameUnion.MsgType.eMT_c2s_ChangeGold, donate).now_gold);
            RunUntil(() => u.uniongold.text == "1500");

            GameUnion.Msg_c2s_SendMercenary lend = new GameUnion.Msg_c2s_SendMercenary();
            lend.cardId = member.Team[0];
            Assert.Equal(member.Team[0], member.Ask<GameUnion.Msg_s2c_SendMercenaryAck>(union, (int)GameUnion.MsgType.eMT_c2s_SendMercenary, lend).mi.mercenary[0].card.id);
            PopFightPanel fight = PopFightPanel.Open();
            RunUntil(() => fight.unionrobotObj.Count == 1);
            CallUnionrobot hire = (CallUnionrobot)fight.unionrobotObj[0];
            Assert.Equal("Member", hire.fromplayer.text);
            hire.gameObject.SendMessage("OnClick");
            // Hiring puts the lent card in the sixth team slot, index 5.
            Assert.Equal(member.Team[0], fight.rtid[5]);
            PopFightPanel.Close();

            int land = DataSet.UnionLandIDList()[0];
            RunUntil(() => Row("land" + land) != null);
            Tap(Row("land" + land));
            RunUntil(() => u.landinfo.text.StartsWith(DataSet.GetLevel(land).name));
            Click(u.btnwar);
            // Waits until the land row's info begins with the union's name twice.
            RunUntil(() => Text(Row("land" + land), "info").StartsWith("Iron Iron"));
            // Declaring war brought union gold from 1500 down to 500, a cost of 1000.
            RunUntil(() => u.uniongold.text == "500");
            Assert.Equal("1", u.landsinfo.text.Split(' ')[0]);

            // The member leaves first, so the commander is alone when disbanding.
            Assert.Equal("", member.Error(union, (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, null));
            Click(u.btndestroy);
            RunUntil(() => GameUnion.Instance == null && u.nounionpart.activeSelf);
        }
    }

    /// <summary>
    /// A raw leader's union, made on the wire; the condition 1 takes applicants at once.
    /// </summary>
    static long RawUnion(Peer leader, string name, int condition)
    {
        GameWorld.Msg_c2s_CreateUnion create = new GameWorld.Msg_c2s_CreateUnion();
        create.name = name;
        Assert.Equal("", leader.Error(1, (int)GameWorld.MsgType.eMT_c2s_CreateUnion, create));
        GameWorld.Msg_s2c_GetUnionInfoAck list = leader.Ask<GameWorld.Msg_s2c_GetUnionInfoAck>(1, (int)GameWorld.MsgType.eMT_c2s_GetUnionInfo, null);
        // The create reply carries no id, so the id is found by name in the union list; a missing
        // name would make Find return null and fail here.
        long union = Array.Find(list.unions, x => x.name == name).id;
        GameUnion.Msg_c2s_SetAskInfo ask = new GameUnion.Msg_c2s_SetAskInfo();
        ask.condition = condition;
        Assert.Equal("", leader.Error(union, (int)GameUnion.MsgType.eMT_c2s_SetAskInfo, ask));
        return union;
    }

    /// <summary>
    /// The member on the screen: finds the union by its number, applies, is taken in by the
    /// leader's push, donates gold, lends a mech and takes it back, and leaves.
    /// </summary>
    [Fact]
    public void MemberJoinsLendsAndLeaves()
    {
        using (Peer leader = new Peer(game, "boss", "Boss"))
        {
            // With condition 0 the application waits, so the test sees the asked dialog and the
            // leader must accept explicitly.
            long union = RawUnion(leader, "Steel", 0);
            UIUnion u = OpenUnion(PastFirstLevel("mem", "Member"));
            RunUntil(() => Row("union" + (int)union) != null);
            // Rows and the search box use the id cast to int, so the test relies on union ids
            // fitting in an int.
            u.searchinput.value = ((int)union).ToString();
            Click(u.btnsearch);
            RunUntil(() => u.nounionpart.activeSelf && Text(Row("union" + (int)union), "name") == "Steel");
            Tap(Row("union" + (int)union));
            Click(u.btnjoin);
            Dialog("ui_union_asked");

            long me = GamePlayer.LocalPlayer.GetID();
            GameUnion.Msg_c2s_AcceptPlayer accept = new GameUnion.Msg_c2s_AcceptPlayer();
            accept.playerId = me;
            accept.accept = true;
            Assert.Equal("", leader.Error(union, (int)GameUnion.MsgType.eMT_c2s_AcceptPlayer, accept));
            // Acceptance is pushed by the server, and the screen switches to the union part
            // without being reopened.
            RunUntil(() => u.unionpart.activeSelf && u.mypost.text == "Soldier");
            Assert.Equal("Steel", u.unionname.text);

            int gold = GamePlayer.LocalPlayer.gold;
            u.goldinput.value = "300";
            Click(u.btndonate);
            RunUntil(() => u.uniongold.text == "300");
            Assert.Equal(gold - 300, GamePlayer.LocalPlayer.gold);

            long card = GamePlayer.LocalPlayer.Package.cards[0].GetID();
            // Selects the player's first card as the mech to lend.
            Row("robot" + card).SendMessage("OnClick");
            Click(u.btnsend);
            RunUntil(() => u.mercenarylist.MercenaryList.Count == 1);
            Assert.Equal("Member", u.mercenarylist.MercenaryList[0].fromplayer.text);
            // Selects the lent mercenary for the later guard, unguard and recall clicks.
            Tap(u.mercenarylist.MercenaryList[0].gameObject);

            // The leader hires it in the sixth slot: it fights beside the leader's robot, for its price.
            int leaderGold = leader.player.Item(GamePlayer.ITEM_GOLD_ID);
            GameWorld.Msg_c2s_EnterLevel enter = new GameWorld.Msg_c2s_EnterLevel();
            enter.levelId = 1;
            // Six slots: the leader's own robot first and the lent card last, as in the screen's
            // hire.
            enter.group = new long[] { leader.Team[0], 0, 0, 0, 0, card };
            GameWorld.Msg_s2c_EnterLevelAck entered = leader.Ask<GameWorld.Msg_s2c_EnterLevelAck>(1, (int)GameWorld.MsgType.eMT_c2s_EnterLevel, enter);
            Assert.Equal("", entered.result);
            // Two character objects in the level map, the leader's robot and the hired mech.
            Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(Encoding.UTF8.GetString(entered.map), "\"__type\":" + ClassType.GameCharactor + "\\b").Count);
            // Hiring cost the leader 100 gold.
            Assert.Equal(leaderGold - 100, leader.player.Item(GamePlayer.ITEM_GOLD_ID));

            GameUnion.Msg_c2s_ChangeGold donate = new GameUnion.Msg_c2s_ChangeGold();
            donate.save = true;
            donate.gold = 1000;
            // The leader adds gold so the union can afford the war on the second land.
            Assert.Equal("", leader.Error(union, (int)GameUnion.MsgType.eMT_c2s_ChangeGold, donate));
            GameWorld.Msg_c2s_DeclareWar war = new GameWorld.Msg_c2s_DeclareWar();
            war.level_id = DataSet.UnionLandIDList()[1];
            string land = DataSet.GetLevel(war.level_id).name;
            Assert.Equal("", leader.Error(1, (int)GameWorld.MsgType.eMT_c2s_UnionDeclareWar, war));
            Tap(Row("land" + war.level_id));
            // Land info lists the land's name, the union, its leader and 2000 while nobody guards
            // it.
            RunUntil(() => u.landinfo.text == land + " Steel Boss 2000");
            Click(u.btnguard);
            // Guarding appends the selected card's name with (1) after the same figure.
            RunUntil(() => u.landinfo.text.EndsWith(" 2000 " + GamePlayer.LocalPlayer.Package.cards[0].GetName() + "(1)"));
            Assert.True(u.mercenarylist.MercenaryList[0].spriteGuard.gameObject.activeSelf);
            Click(u.btnmap);
            // The map button changes the info to the land's name and its guards only.
            RunUntil(() => u.landinfo.text == land + " " + GamePlayer.LocalPlayer.Package.cards[0].GetName() + "(1)");
            Click(u.btnunguard);
            RunUntil(() => u.landinfo.text == land + " Steel Boss 2000");
            Click(u.btnrecv);
            // Recalling the mech empties the list of lent mercenaries.
            RunUntil(() => u.mercenarylist.MercenaryList.Count == 0);

            Click(u.btnleave);
            RunUntil(() => u.nounionpart.activeSelf && GameUnion.Instance == null);
            // After the member leaves, the leader is the only one left in the member list.
            Assert.Single(leader.Ask<GameUnion.Msg_s2c_GetMemberListAck>(union, (int)GameUnion.MsgType.eMT_c2s_GetMemberList, null).members);
        }
    }

    /// <summary>
    /// What the screen refuses: an empty or taken name, a full union, more gold than the player
    /// has, and a soldier's try at an officer's work or the commander's leaving.
    /// </summary>
    [Fact]
    public void RefusalsShowTheirErrors()
    {
        using (Peer leader = new Peer(game, "boss", "Boss"))
        {
            // Condition 1 lets the nine peers below join without acceptance.
            long union = RawUnion(leader, "Taken", 1);
            List<Peer> others = new List<Peer>();
            // With the leader and nine joiners the union is full, as the refused join shows.
            for (int i = 0; i < 9; i++)
            {
                Peer p = new Peer(game, "p" + i, "P" + i);
                GameWorld.Msg_c2s_JoinUnion join = new GameWorld.Msg_c2s_JoinUnion();
                join.unionId = union;
                Assert.Equal("", p.Error(1, (int)GameWorld.MsgType.eMT_c2s_JoinUnion, join));
                others.Add(p);
            }
            UIUnion u = OpenUnion(PastFirstLevel("mem", "Member"));
            // The name input is still empty at this point.
            Click(u.btncreate);
            Dialog("error_union_name_empty");
            u.nameinput.value = "Taken";
            Click(u.btncreate);
            Dialog("error_union_name_taken");
            RunUntil(() => Row("union" + (int)union) != null);
            Tap(Row("union" + (int)union));
            Click(u.btnjoin);
            Dialog("error_union_full");

            // One peer leaving frees a place, so the same join click now succeeds.
            Assert.Equal("", others[0].Error(union, (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, null));
            Click(u.btnjoin);
            RunUntil(() => u.unionpart.activeSelf && u.mypost.text == "Soldier");
            // One more than the player owns, to trigger the gold refusal.
            u.goldinput.value = (GamePlayer.LocalPlayer.gold + 1).ToString();
            Click(u.btndonate);
            Dialog("error_gold_not_enough");
            u.noticeinput.value = "mine";
            Click(u.btnnotice);
            Dialog("error_union_no_right");
            // A soldier trying to demote the commander is refused just like the notice change.
            Tap(Row("member" + leader.player.Player.id));
            Click(u.btnposdown);
            Dialog("error_union_no_right");
            // The commander cannot leave while the union still has members.
            Assert.Equal("error_union_commander_leave", leader.Error(union, (int)GameUnion.MsgType.eMT_c2s_LeaveUnion, null));
            // These peers were not made in a using block, so they are disposed here.
            foreach (Peer p in others)
                p.Dispose();
        }
    }
}
