/*
 * Drives the client through the mail box, friends panel, chat panel, settings panel, back key and
 * trade caravan against the in-process server `game`, with a second player played by a raw `Peer`
 * that sends and waits for framed messages addressed by object id and message type. Tests put
 * state on the server either through operator command text (Operator) or by editing an account
 * under its lock. They then click widgets and step the engine loop until client state such as
 * LocalPlayer or a panel instance shows the server's answer. Refusals are checked by dialog label,
 * which CloseDialog waits for and dismisses.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, chat, mail, the trade caravan, settings and account, exit (J32-J36, J44, J47). The
/// other player is a raw client speaking the frames.
/// </summary>
[Collection("EngineLoop")]
public class SocialTests : ClientTest
{
    /// <summary>
    /// Runs one operator command while holding the accounts lock, the same lock the caravan test
    /// takes before editing an account by hand, and returns the command's reply text for comparison
    /// with literals such as "mail sent to mia".
    /// </summary>
    string Operator(string line)
    {
        lock (game.accounts)
        {
            return SocialRequests.Command(game, line, update);
        }
    }

    /// <summary>
    /// Waits for the dialog of that text and taps it away.
    /// </summary>
    static void CloseDialog(string text)
    {
        // The label is matched against the localized error string for the key, so another dialog
        // left open keeps the loop waiting until this one appears.
        RunUntil(() => UIDialog.Instance != null && UIDialog.Instance.labelText.text == DataSet.GetErrorString(text));
        Click(UIDialog.Instance);
        // The extra step lets the close take effect before the test clicks anything else.
        EngineLoop.Step();
    }

    [Fact]
    public void MailIsReadAndItsAttachmentsTaken()
    {
        MainTable main = PastFirstLevel("mia", "Mia");
        // After title and quoted body the numbers read as item id and count pairs; the asserts
        // below expect 500 gold and 3 power items from them, and an unknown id is refused as shown
        // in MailWaitsForTheNextLoginAndNeedsAPlayer.
        Assert.Equal("mail sent to mia", Operator("mail mia Gift \"for you\" 1 500 7 3"));
        RunUntil(() => GamePlayer.LocalPlayer.MailBox.mails.Count == 1);
        Click(main.btns[10]);
        UIPanelMailBox box = Wait(() => UIPanelMailBox.Instance);
        Assert.Equal("Gift", box.title.text);
        Assert.Equal("for you", box.text.text);
        // The unread mark is on before anything is taken and must clear once the only mail is
        // taken.
        Assert.True(main.emailmark.gameObject.activeSelf);
        int gold = GamePlayer.LocalPlayer.gold;
        int power = GamePlayer.LocalPlayer.Package.ItemNumber(GamePlayer.ITEM_PWOER_ID);
        Click(box.takebtn);
        // The take button turning disabled is the sign that the server has answered.
        RunUntil(() => !box.takebtn.isEnabled);
        // State 1 is the taken state; a fresh mail is 0, as the offline mail test checks.
        Assert.Equal(1, GamePlayer.LocalPlayer.MailBox.mails[0].state);
        Assert.Equal(gold + 500, GamePlayer.LocalPlayer.gold);
        Assert.Equal(power + 3, GamePlayer.LocalPlayer.Package.ItemNumber(GamePlayer.ITEM_PWOER_ID));
        Assert.False(main.emailmark.gameObject.activeSelf);

        // A read mail has nothing left to take.
        Click(box.takebtn);
        // Read right after the click with no waiting, so this refusal is shown by the client
        // without a round trip.
        Assert.Equal(DataSet.text("ui_mail_nothing"), UIDialog.Instance.labelText.text);
    }

    [Fact]
    public void FriendsFindAskAcceptAndBless()
    {
        // Bob exists on the server before Ann reaches the main screen, so the search by name can
        // find him.
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            Click(main.friendsbtn);
            UIFriendsPanel panel = Wait(() => UIFriendsPanel.Instance);
            panel.searchinput.value = "Bob";
            Click(panel.searchbtn);
            // A search result switches the panel to the Others tab; the extra step lets the grid
            // rows, named friend0 onward, be built.
            RunUntil(() => panel.tab == UIFriendsPanel.Tab.Others);
            EngineLoop.Step();
            Transform row = panel.grid.transform.Find("friend0");
            Assert.Equal("Bob", row.Find("Name").GetComponent<UILabel>().text);
            Click(row.Find("Ask"));
            // ask_others holds the asks the local player has sent and is waiting on.
            RunUntil(() => GamePlayer.LocalPlayer.Friend.ask_others.Count == 1);
            // Bob's friend manager object id comes from the peer; the ask carries Ann's player
            // record, whose id Bob echoes back in the accept.
            GameFriendMgr.Msg_s2c_Add ask = bob.Wait(bob.Id(ClassType.GameFriendMgr), (int)GameFriendMgr.MsgType.eMT_s2c_AddAsk).BodyToObject<GameFriendMgr.Msg_s2c_Add>();
            Assert.Equal("Ann", ask.pi.player.name);

            GameFriendMgr.Msg_c2s_AcceptPlayer accept = new GameFriendMgr.Msg_c2s_AcceptPlayer();
            accept.player_id = ask.pi.player.id;
            accept.accept = true;
            bob.Send(bob.Id(ClassType.GameFriendMgr), (int)GameFriendMgr.MsgType.eMT_c2s_Accept, accept);
            RunUntil(() => GamePlayer.LocalPlayer.Friend.myfriends.Count == 1);
            // Acceptance moves Ann's entry from the sent asks into myfriends.
            Assert.Empty(GamePlayer.LocalPlayer.Friend.ask_others);

            Click(panel.tabs[(int)UIFriendsPanel.Tab.Friends]);
            Assert.Equal("1/30", panel.count.text);
            int power = bob.player.Item(GamePlayer.ITEM_PWOER_ID);
            Click(panel.grid.transform.Find("friend0/Bless"));
            RunUntil(() => GamePlayer.LocalPlayer.Friend.myfriends[0].blessed);
            // Bob's power item count is only read after his player object has been synced.
            bob.Wait(bob.player.Player.id, (int)GamePlayer.MsgType.eMI_s2c_SyncObject);
            Assert.Equal(power + SocialRequests.BlessPower, bob.player.Item(GamePlayer.ITEM_PWOER_ID));
            EngineLoop.Step();
            // After one bless the row's Bless button is hidden.
            Assert.False(panel.grid.transform.Find("friend0/Bless").gameObject.activeSelf);
        }
    }

    [Fact]
    public void UnknownNameAndFullListAreRefused()
    {
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            Click(main.friendsbtn);
            UIFriendsPanel panel = Wait(() => UIFriendsPanel.Instance);
            panel.searchinput.value = "Nobody";
            Click(panel.searchbtn);
            // An unknown name gives the not-found error dialog and no row.
            CloseDialog("error_player_not_found");

            // With the server's friend limit at zero, any new ask overflows the list.
            game.tables.world.player_max_friends = 0;
            Click(panel.tabs[(int)UIFriendsPanel.Tab.Others]);
            RunUntil(() => panel.grid.transform.childCount == 1);
            Click(panel.grid.transform.Find("friend0/Ask"));
            CloseDialog("error_friend_full");
            // The refused ask leaves nothing in the sent list.
            Assert.Empty(GamePlayer.LocalPlayer.Friend.ask_others);
        }
    }

    [Fact]
    public void ChatOnTheWorldAndPrivateChannels()
    {
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            PopCommunicationPanel chat = main.com;
            // Tapping the small chat bar opens the full panel on the world channel.
            Click(chat.smallcommunity.transform);
            chat.input.value = "hello all";
            Click(chat.sendbtn);
            // World chat is addressed to object id 1, both for Bob's receipt here and for his own
            // sends below.
            GameWorld.Msg_s2c_Chat heard = bob.Wait(1, (int)GameWorld.MsgType.eMT_s2c_ChatAck).BodyToObject<GameWorld.Msg_s2c_Chat>();
            Assert.Equal("Ann", heard.name);
            Assert.Equal("hello all", heard.content);
            RunUntil(() => PopCommunicationPanel.worldcommunicatelist.Count == 1);
            // One free world message is spent by the send.
            Assert.Equal(SocialRequests.FreeWorldTalk - 1, GamePlayer.LocalPlayer.free_worldtalk_count);
            Assert.Equal("hello all", chat.grid.transform.Find("chat0").GetComponent<CallCommunity>().content1.text);
            // The small bar shows the sender's name and the text with colour tags in front of
            // each.
            Assert.Equal("[00ffff]Ann:[ffffff]hello all", chat.smallshowmsg.text);

            GameWorld.Msg_c2s_Chat whisper = new GameWorld.Msg_c2s_Chat();
            whisper.channel = (int)GameWorld.ChannelType.Private;
            whisper.name = "Ann";
            whisper.content = "hi Ann";
            // A private message names its recipient; Bob also receives his own message back as an
            // acknowledgement.
            bob.Send(1, (int)GameWorld.MsgType.eMT_c2s_Chat, whisper);
            Assert.Equal("hi Ann", bob.Wait(1, (int)GameWorld.MsgType.eMT_s2c_ChatAck).BodyToObject<GameWorld.Msg_s2c_Chat>().content);
            RunUntil(() => PopCommunicationPanel.personalcommunicatelist.Count == 1);
            Click(chat.personalchannel.transform);
            EngineLoop.Step();
            CallCommunity row = chat.grid.transform.Find("chat0").GetComponent<CallCommunity>();
            Assert.Equal("hi Ann", row.content1.text);

            // The sender's name offers a private answer, written "name:text".
            Click(row.name);
            // The name menu's private answer fills the input with "Bob:" and switches to the
            // personal channel.
            Click(Wait(() => PopNameClickBtns.Instance).personaltalk);
            Assert.Equal("Bob:", chat.input.value);
            Click(chat.sendbtn);
            // Only the prefix with no text after the colon is refused as empty at once, before
            // anything is sent.
            Assert.Equal(DataSet.text("ui_chat_empty"), UIDialog.Instance.labelText.text);
            chat.input.value = "Bob: hi Bob";
            Click(chat.sendbtn);
            heard = bob.Wait(1, (int)GameWorld.MsgType.eMT_s2c_ChatAck).BodyToObject<GameWorld.Msg_s2c_Chat>();
            Assert.Equal((int)GameWorld.ChannelType.Private, heard.channel);
            // The text after "Bob:" goes out on the private channel with the prefix and its space
            // removed.
            Assert.Equal("hi Bob", heard.content);

            // The name also asks the player to be a friend, the friends screen closed.
            RunUntil(() => PopCommunicationPanel.personalcommunicatelist.Count == 2);
            EngineLoop.Step();
            row = chat.grid.transform.Find("chat1").GetComponent<CallCommunity>();
            Assert.Equal("Bob", row.name.text);
            Click(row.name);
            // Adding a friend from the name works without the friends panel open and still reaches
            // Bob as an ask.
            Click(Wait(() => PopNameClickBtns.Instance).addfriend);
            RunUntil(() => GamePlayer.LocalPlayer.Friend.ask_others.Count == 1);
            bob.Wait(bob.Id(ClassType.GameFriendMgr), (int)GameFriendMgr.MsgType.eMT_s2c_AddAsk);
            // Waits for the waiting overlay to close so the test ends with no request in flight.
            RunUntil(() => !UIWaiting.Instance.gameObject.activeSelf);
        }
    }

    [Fact]
    public void SettingsChangeThePlayerAndLogOutToAnotherAccount()
    {
        MainTable main = PastFirstLevel("ann", "Ann");
        Click(main.set);
        SystemSetPanel set = Wait(() => SystemSetPanel.Instance);
        Click(set.soundbtn);
        // Turning sound off also sets the listener volume to zero.
        Assert.False(Engine.Setting.sound);
        Assert.Equal(0, AudioListener.volume);
        Click(set.languagebtns[(int)UserSetting.Langulage.traditional_chinese]);
        Assert.Equal(UserSetting.Langulage.traditional_chinese, Engine.Setting.langulage);
        // The language choice is sent to the server as a setting message.
        RunUntil(() => game.Received.Exists(m => m.Type == (int)GamePlayer.MsgType.eMT_c2s_SettingLanguage && m.Body.Contains("1")));

        Click(set.iconbtns[2]);
        CloseDialog("ui_change_icon_success");
        Assert.Equal("03创建界面_头像3", GamePlayer.LocalPlayer.icon);
        set.nameinput.value = "Annie";
        Click(set.namebtn);
        CloseDialog("ui_change_name_success");
        Assert.Equal("Annie", GamePlayer.LocalPlayer.name);
        // The new name shows both on the player and in the panel's name label.
        Assert.Equal("Annie", set.playername.text);

        set.questiontitle.value = "bug";
        set.questioninput.value = "the boss is too strong";
        Click(set.questionbtn);
        CloseDialog("ui_send_question_success");

        // The operator creates code GIFT; the check below expects 50 diamonds from redeeming it.
        Assert.Equal("code GIFT made", Operator("code GIFT 2 50"));
        int diamond = GamePlayer.LocalPlayer.diamond;
        set.codeinput.value = "GIFT";
        Click(set.codebtn);
        CloseDialog("ui_get_reward_success");
        Assert.Equal(diamond + 50, GamePlayer.LocalPlayer.diamond);

        Click(set.bindbtn);
        UIBindAccount bind = Wait(() => UIBindAccount.Instance);
        bind.inputQuestion.value = "pet";
        bind.inputAnswer.value = "rex";
        Click(bind.btnOK);
        CloseDialog("ui_bound_success");
        // The bind window is closed by hand before logging out.
        UIBindAccount.Close();

        Click(set.logoutbtn);
        // Logging out returns to the login where a new account can sign in, reaching role
        // creation.
        LogIn("cat", "pw");
        Wait(() => UICreatRole.Instance);
        // The rename was stored on the server's account record, not only on the client.
        Assert.Equal("Annie", (string)game.accounts["ann"].Player["name"]);
    }

    [Fact]
    public void EmptyOrTakenNameAndWrongGiftCodeAreRefused()
    {
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            Click(main.set);
            SystemSetPanel set = Wait(() => SystemSetPanel.Instance);
            // A name of only whitespace is refused.
            set.nameinput.value = " ";
            Click(set.namebtn);
            CloseDialog("ui_no_empty_n");
            set.nameinput.value = "Bob";
            Click(set.namebtn);
            // A name held by another player is refused and the old name stays.
            CloseDialog("error_name_exists");
            Assert.Equal("Ann", GamePlayer.LocalPlayer.name);

            set.codeinput.value = "WRONG";
            Click(set.codebtn);
            // An unknown gift code is refused with its own error.
            CloseDialog("error_code");
        }
    }

    [Fact]
    public void BackKeyAsksAndOkQuits()
    {
        PastFirstLevel("ann", "Ann");
        Input.PressKey(KeyCode.Escape);
        RunUntil(() => UIDialog.Instance != null);
        Assert.Equal(DataSet.text("client_engine_5"), UIDialog.Instance.labelText.text);
        // The dialog's second button is cancel, fired here through its click listener.
        GameObject cancel = UIDialog.Instance.btnRoot.transform.GetChild(1).gameObject;
        UIEventListener.Get(cancel).onClick(cancel);
        // A few frames later the loop still runs, so cancel only closes the dialog.
        EngineLoop.Run(3);
        Assert.False(EngineLoop.Quit);

        Input.PressKey(KeyCode.Escape);
        RunUntil(() => UIDialog.Instance != null);
        // The first button confirms and the loop is told to quit.
        ClickDialog();
        Assert.True(EngineLoop.Quit);
    }

    [Fact]
    public void CaravanFindsAndRobsAnotherPlayersCaravan()
    {
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            // Ann's first card is raised to level 5 directly on the server account, under the lock
            // Operator also takes.
            lock (game.accounts)
            {
                ServerPlayer ann = game.accounts["ann"];
                ann.Get(ann.Package.Get<long[]>("cards")[0])["level"] = 5;
            }
            Click(main.btns[12]);
            TradePanel trade = Wait(() => TradePanel.Instance);
            Assert.Equal(2, GamePlayer.LocalPlayer.Planes.Count);
            Click(trade.searchbtn);
            // The rob button turns enabled when the search has found a target.
            RunUntil(() => trade.robbtn.isEnabled);
            Assert.Equal("Bob", trade.targetname.text);
            Assert.Equal("1", trade.searchcount.text);

            int gold = GamePlayer.LocalPlayer.gold;
            int bobGold = bob.player.Item(GamePlayer.ITEM_GOLD_ID);
            Click(trade.robbtn);
            RunUntil(() => UIDialog.Instance != null);
            // A tenth of Bob's gold moves, with integer division: 1005 gold gives 100 to Ann and
            // leaves Bob 905.
            Assert.Equal(gold + bobGold / 10, GamePlayer.LocalPlayer.gold);
            Assert.Equal(bobGold - bobGold / 10, bob.player.Item(GamePlayer.ITEM_GOLD_ID));
            GameArenaLog log = GamePlayer.LocalPlayer.Planes[0].logs[0];
            Assert.Equal("Bob", log.targetName);
            Assert.True(log.victory);
            // Bob is sent a newly created object that names Ann as the attacker.
            string created = bob.Wait(bob.player.Player.id, (int)GamePlayer.MsgType.eMT_s2c_CreateObject).BodyToObject<GamePlayer.Msg_s2c_CreateObject>().data;
            Assert.Contains("\"attackerName\":\"Ann\"", created);

            // With the day's searches spent, the refusal still shows the count.
            for (int i = 1; i <= SocialRequests.SearchPerDay; i++)
            {
                if (UIDialog.Instance != null)
                {
                    Click(UIDialog.Instance);
                    EngineLoop.Step();
                }
                Click(trade.searchbtn);
                RunUntil(() => !UIWaiting.Instance.gameObject.activeSelf);
            }
            Assert.Equal(DataSet.GetErrorString("error_search_count"), UIDialog.Instance.labelText.text);
            // The refused search leaves the count at the daily limit.
            Assert.Equal(SocialRequests.SearchPerDay.ToString(), trade.searchcount.text);
        }
    }

    [Fact]
    public void CaravansTimeLeftIsTheLoginsMoment()
    {
        // The time kept since the launch (made longer than the flight) is not the one the login sends.
        PastFirstLevel("cara", "Cara", sp => sp.Get(sp.Player.Get<long[]>("planes")[0])["flyTime"] = 9000);
        // The client receives a remaining time within the flight length, not the stored 9000.
        Assert.InRange(GamePlayer.LocalPlayer.Planes[0].flyTime, 1, SocialRequests.TradeFlight);
    }

    [Fact]
    public void MailWaitsForTheNextLoginAndNeedsAPlayer()
    {
        // Mail is refused for an account that has no player yet.
        Assert.Equal("no player for account mia", Operator("mail mia Hello there"));
        NewRole("mia", "Mia");
        Client.Instance.Disconnect();
        // Waits until the server has dropped the account's connection, so the mail below is sent
        // to an offline player.
        RunUntil(() => game.accounts["mia"].connection == null);
        // Item 99 is refused; item 2 with count 5 is accepted and kept for the next login.
        Assert.Equal("no item 99", Operator("mail mia Gift later 99 1"));
        Assert.Equal("mail sent to mia", Operator("mail mia Gift later 2 5"));

        NewClient();
        LogIn("mia", "pw");
        RunUntil(() => GamePlayer.LocalPlayer != null);
        GameMail mail = GamePlayer.LocalPlayer.MailBox.mails[0];
        Assert.Single(GamePlayer.LocalPlayer.MailBox.mails);
        Assert.Equal("Gift", mail.title);
        Assert.Equal(0, mail.state);
        // The mail arrives once, unread, with its attachment count intact.
        Assert.Equal(5, mail.items[0].count);
    }

    [Fact]
    public void BlackListEndsTheAskAndRefusesTheNext()
    {
        using (Peer bob = new Peer(game, "bob", "Bob"))
        {
            MainTable main = PastFirstLevel("ann", "Ann");
            GameFriendMgr.Msg_c2s_Request ask = new GameFriendMgr.Msg_c2s_Request();
            ask.player_id = GamePlayer.LocalPlayer.GetID();
            long bobFriends = bob.Id(ClassType.GameFriendMgr);
            bob.Send(bobFriends, (int)GameFriendMgr.MsgType.eMT_c2s_Ask, ask);
            // An empty error string means Bob's ask was accepted.
            Assert.Equal(string.Empty, bob.Wait(bobFriends, (int)GameFriendMgr.MsgType.eMT_s2c_AskAck).BodyToObject<GameFriendMgr.Msg_s2c_Ack>().error);
            // asks holds asks received from others, unlike ask_others which holds the ones sent.
            RunUntil(() => GamePlayer.LocalPlayer.Friend.asks.Count == 1);

            Click(main.friendsbtn);
            UIFriendsPanel panel = Wait(() => UIFriendsPanel.Instance);
            Click(panel.tabs[(int)UIFriendsPanel.Tab.Asks]);
            EngineLoop.Step();
            Click(panel.grid.transform.Find("friend0/Black"));
            RunUntil(() => GamePlayer.LocalPlayer.Friend.blacks.Count == 1);
            Assert.Empty(GamePlayer.LocalPlayer.Friend.asks);
            // Blacklisting removes the pending ask on both sides; Bob is told his ask is gone.
            bob.Wait(bobFriends, (int)GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther);

            bob.Send(bobFriends, (int)GameFriendMgr.MsgType.eMT_c2s_Ask, ask);
            // Once Bob is on the blacklist, his next ask is refused.
            Assert.Equal("error_friend_black", bob.Wait(bobFriends, (int)GameFriendMgr.MsgType.eMT_s2c_AskAck).BodyToObject<GameFriendMgr.Msg_s2c_Ack>().error);
        }
    }
}
