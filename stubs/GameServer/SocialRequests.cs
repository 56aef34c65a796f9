// Part of the stand-in game server: friends, chat, mail from the operators, the caravans, and the player's settings and account.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Relations are kept per player: friends, asks received, black list, asks sent, and whom the
/// player blessed today; each change is pushed to the other player's connection (F 20-27). Chat
/// goes to every connected player of the channel. Mails come from the operators (the server's
/// standard input) and their attachments are credited when read. A name must be unique. Caravans
/// fly with the role; another player's caravan in flight can be searched for and robbed.
/// </summary>
public static class SocialRequests
{
    /// <summary>
    /// Power a blessed friend gets, once a day from each friend.
    /// </summary>
    public const int BlessPower = 2;
    /// <summary>
    /// World messages a day free of charge; each one after costs a diamond.
    /// </summary>
    public const int FreeWorldTalk = 10;
    const int Recommended = 5;
    /// <summary>
    /// Seconds a caravan flies its trade route; it is made flying with the role (the code has no
    /// message to send one).
    /// </summary>
    public const int TradeFlight = 7200;
    /// <summary>
    /// Searches for caravans a day.
    /// </summary>
    public const int SearchPerDay = 10;

    class Social
    {
        public readonly List<ServerPlayer> friends = new List<ServerPlayer>();
        public readonly List<ServerPlayer> asks = new List<ServerPlayer>();
        public readonly List<ServerPlayer> blacks = new List<ServerPlayer>();
        public readonly List<ServerPlayer> askOthers = new List<ServerPlayer>();
        public readonly HashSet<ServerPlayer> blessed = new HashSet<ServerPlayer>();
        public DateTime day;
        public int worldTalk;
        public readonly HashSet<string> codes = new HashSet<string>();
        public readonly List<string> questions = new List<string>();
        public string question;
        public string answer;
        public int searches;
        public long found;
    }

    /// <summary>
    /// When a caravan lands, and whether it was robbed on this flight.
    /// </summary>
    class Flight
    {
        public DateTime end;
        public bool robbed;
    }

    static readonly ConditionalWeakTable<ServerObject, Flight> flights = new ConditionalWeakTable<ServerObject, Flight>();

    static readonly ConditionalWeakTable<ServerPlayer, Social> socials = new ConditionalWeakTable<ServerPlayer, Social>();
    static readonly ConditionalWeakTable<GameServer, Dictionary<string, int[]>> giftCodes = new ConditionalWeakTable<GameServer, Dictionary<string, int[]>>();

    public static void Register(GameServer server)
    {
        On(server, GameFriendMgr.MsgType.eMT_c2s_GetFriendList, req => List(S(req.player).friends, req.player));
        On(server, GameFriendMgr.MsgType.eMT_c2s_GetAskList, req => List(S(req.player).asks, req.player));
        On(server, GameFriendMgr.MsgType.eMT_c2s_GetBlackList, req => List(S(req.player).blacks, req.player));
        On(server, GameFriendMgr.MsgType.eMT_c2s_GetAskOtherList, req => List(S(req.player).askOthers, req.player));
        On(server, GameFriendMgr.MsgType.eMT_c2s_Ask, Ask);
        On(server, GameFriendMgr.MsgType.eMT_c2s_Accept, Accept);
        On(server, GameFriendMgr.MsgType.eMT_c2s_CancelAsk, CancelAsk);
        On(server, GameFriendMgr.MsgType.eMT_c2s_Remove, Remove);
        On(server, GameFriendMgr.MsgType.eMT_c2s_Black, Black);
        On(server, GameFriendMgr.MsgType.eMT_c2s_Bless, Bless);
        On(server, GameFriendMgr.MsgType.eMT_c2s_BlessAllFriends, BlessAll);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetRecommendedFriends, GetRecommended);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_SearchFriend, SearchFriend);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_Chat, Chat);
        server.On(ClassType.GameMailBox, (int)GameMailBox.MsgType.eMT_c2s_ReadMail, ReadMail);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ChangeIcon, ChangeIcon);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_ChangeName, ChangeName);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_SendQuestion, SendQuestion);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_GetPlatformReward, GetPlatformReward);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_BindAccount, BindAccount);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_SearchPlane, SearchPlane);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_AttackPlane, AttackPlane);
    }

    static void On(GameServer server, GameFriendMgr.MsgType type, GameServer.Handler handler)
    {
        server.On(ClassType.GameFriendMgr, (int)type, handler);
    }

    static Social S(ServerPlayer p)
    {
        Social s = socials.GetOrCreateValue(p);
        if (s.day != DateTime.Today)
        {
            s.day = DateTime.Today;
            s.blessed.Clear();
            s.worldTalk = FreeWorldTalk;
            s.searches = 0;
            p.Player["free_worldtalk_count"] = FreeWorldTalk;
            p.Player["search_plane_count"] = 0;
            p.Changed(p.Player);
        }
        return s;
    }

    /// <summary>
    /// Every account with a role.
    /// </summary>
    public static IEnumerable<ServerPlayer> Players(GameServer server)
    {
        foreach (ServerPlayer p in server.accounts.Values)
        {
            if (p.Player != null)
            {
                yield return p;
            }
        }
    }

    static ServerPlayer ById(GameServer server, long id)
    {
        foreach (ServerPlayer p in Players(server))
        {
            if (p.Player.id == id)
            {
                return p;
            }
        }
        return null;
    }

    static ServerPlayer ByName(GameServer server, string name)
    {
        foreach (ServerPlayer p in Players(server))
        {
            if ((string)p.Player["name"] == name)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// A player as the lists name it: id and name.
    /// </summary>
    public static PlayerInfo Player(ServerPlayer sp)
    {
        PlayerInfo pi = new PlayerInfo();
        pi.id = sp.Player.id;
        pi.name = (string)sp.Player["name"];
        return pi;
    }

    static ServerObject Own(ServerPlayer p, int type)
    {
        return p.objects.Find(o => o.type == type);
    }

    /// <summary>
    /// Another player as the lists show it: name, level and power of its cards, and whether the
    /// viewer blessed it today.
    /// </summary>
    static GameFriendMgr.Friend Info(ServerPlayer p, ServerPlayer viewer)
    {
        GameFriendMgr.Friend f = new GameFriendMgr.Friend();
        f.player = Player(p);
        f.level = p.Player.Int("level");
        f.blessed = viewer != null && S(viewer).blessed.Contains(p);
        List<CardInfo> cards = new List<CardInfo>();
        foreach (long id in p.Package.Get<long[]>("cards"))
        {
            ServerObject c = p.Get(id);
            CardInfo ci = new CardInfo();
            ci.id = id;
            ci.baseId = c.Int("baseId");
            ci.star = c.Int("star");
            ci.level = c.Int("level");
            ci.fc = ci.level * ci.star;
            cards.Add(ci);
        }
        f.cards = cards.ToArray();
        return f;
    }

    static object List(List<ServerPlayer> list, ServerPlayer viewer)
    {
        GameFriendMgr.Msg_s2c_GetPlayerInfoList ack = new GameFriendMgr.Msg_s2c_GetPlayerInfoList();
        ack.pi = list.ConvertAll(p => Info(p, viewer)).ToArray();
        return ack;
    }

    static GameFriendMgr.Msg_s2c_Ack Ack(string error)
    {
        GameFriendMgr.Msg_s2c_Ack ack = new GameFriendMgr.Msg_s2c_Ack();
        ack.error = error;
        return ack;
    }

    /// <summary>
    /// Tells p's friend manager that other joined (Add) or left (Remove) one of its lists.
    /// </summary>
    static void Tell(Request req, ServerPlayer p, GameFriendMgr.MsgType type, ServerPlayer other, bool add)
    {
        long id = Own(p, ClassType.GameFriendMgr).id;
        object body;
        if (add)
        {
            GameFriendMgr.Msg_s2c_Add a = new GameFriendMgr.Msg_s2c_Add();
            a.pi = Info(other, p);
            body = a;
        }
        else
        {
            GameFriendMgr.Msg_s2c_Remove r = new GameFriendMgr.Msg_s2c_Remove();
            r.id = other.Player.id;
            body = r;
        }
        req.SendTo(p, id, (int)type, body);
    }

    static void Drop(Request req, ServerPlayer p, List<ServerPlayer> list, GameFriendMgr.MsgType type, ServerPlayer other)
    {
        if (list.Remove(other))
        {
            Tell(req, p, type, other, false);
        }
    }

    static ServerPlayer Target(Request req, out string error)
    {
        ServerPlayer other = ById(req.server, req.Body<GameFriendMgr.Msg_c2s_Request>().player_id);
        error = other == null ? "error_player_not_found" : other == req.player ? "error_friend_self" : string.Empty;
        return other;
    }

    static object Ask(Request req)
    {
        string error;
        ServerPlayer other = Target(req, out error);
        if (error != string.Empty)
        {
            return Ack(error);
        }
        Social me = S(req.player), them = S(other);
        int max = req.server.tables.world.player_max_friends;
        if (me.friends.Contains(other))
        {
            return Ack("error_friend_exists");
        }
        if (me.askOthers.Contains(other))
        {
            return Ack("error_friend_asked");
        }
        if (them.blacks.Contains(req.player) || me.blacks.Contains(other))
        {
            return Ack("error_friend_black");
        }
        if (me.friends.Count >= max || them.friends.Count >= max)
        {
            return Ack("error_friend_full");
        }
        me.askOthers.Add(other);
        them.asks.Add(req.player);
        Tell(req, req.player, GameFriendMgr.MsgType.eMT_s2c_AddAskOther, other, true);
        Tell(req, other, GameFriendMgr.MsgType.eMT_s2c_AddAsk, req.player, true);
        return Ack(string.Empty);
    }

    static object Accept(Request req)
    {
        GameFriendMgr.Msg_c2s_AcceptPlayer body = req.Body<GameFriendMgr.Msg_c2s_AcceptPlayer>();
        ServerPlayer other = ById(req.server, body.player_id);
        Social me = S(req.player);
        if (other == null || !me.asks.Contains(other))
        {
            return Ack("error_player_not_found");
        }
        Social them = S(other);
        int max = req.server.tables.world.player_max_friends;
        if (body.accept && (me.friends.Count >= max || them.friends.Count >= max))
        {
            return Ack("error_friend_full");
        }
        Drop(req, req.player, me.asks, GameFriendMgr.MsgType.eMT_s2c_RemoveAsk, other);
        Drop(req, other, them.askOthers, GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther, req.player);
        // Each asked the other: both asks end in the friendship.
        Drop(req, req.player, me.askOthers, GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther, other);
        Drop(req, other, them.asks, GameFriendMgr.MsgType.eMT_s2c_RemoveAsk, req.player);
        if (body.accept)
        {
            me.friends.Add(other);
            them.friends.Add(req.player);
            Tell(req, req.player, GameFriendMgr.MsgType.eMT_s2c_AddFriend, other, true);
            Tell(req, other, GameFriendMgr.MsgType.eMT_s2c_AddFriend, req.player, true);
        }
        return Ack(string.Empty);
    }

    static object CancelAsk(Request req)
    {
        string error;
        ServerPlayer other = Target(req, out error);
        if (error != string.Empty || !S(req.player).askOthers.Contains(other))
        {
            return Ack(error != string.Empty ? error : "error_player_not_found");
        }
        Drop(req, req.player, S(req.player).askOthers, GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther, other);
        Drop(req, other, S(other).asks, GameFriendMgr.MsgType.eMT_s2c_RemoveAsk, req.player);
        return Ack(string.Empty);
    }

    static object Remove(Request req)
    {
        string error;
        ServerPlayer other = Target(req, out error);
        if (error != string.Empty || !S(req.player).friends.Contains(other))
        {
            return Ack(error != string.Empty ? error : "error_player_not_found");
        }
        Unfriend(req, other);
        return Ack(string.Empty);
    }

    static void Unfriend(Request req, ServerPlayer other)
    {
        Drop(req, req.player, S(req.player).friends, GameFriendMgr.MsgType.eMT_s2c_RemoveFriend, other);
        Drop(req, other, S(other).friends, GameFriendMgr.MsgType.eMT_s2c_RemoveFriend, req.player);
    }

    /// <summary>
    /// Puts a player on the black list, ending any friendship or ask between the two; a player
    /// already there is taken off it.
    /// </summary>
    static object Black(Request req)
    {
        string error;
        ServerPlayer other = Target(req, out error);
        if (error != string.Empty)
        {
            return Ack(error);
        }
        Social me = S(req.player), them = S(other);
        if (me.blacks.Contains(other))
        {
            Drop(req, req.player, me.blacks, GameFriendMgr.MsgType.eMT_s2c_RemoveBlack, other);
            return Ack(string.Empty);
        }
        Unfriend(req, other);
        Drop(req, req.player, me.asks, GameFriendMgr.MsgType.eMT_s2c_RemoveAsk, other);
        Drop(req, req.player, me.askOthers, GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther, other);
        Drop(req, other, them.asks, GameFriendMgr.MsgType.eMT_s2c_RemoveAsk, req.player);
        Drop(req, other, them.askOthers, GameFriendMgr.MsgType.eMT_s2c_RemoveAskOther, req.player);
        me.blacks.Add(other);
        Tell(req, req.player, GameFriendMgr.MsgType.eMT_s2c_AddBlack, other, true);
        return Ack(string.Empty);
    }

    static string BlessOne(Request req, ServerPlayer other)
    {
        Social me = S(req.player);
        if (!me.friends.Contains(other))
        {
            return "error_player_not_found";
        }
        if (!me.blessed.Add(other))
        {
            return "error_friend_blessed";
        }
        other.AddItem(GamePlayer.ITEM_PWOER_ID, BlessPower);
        req.server.Push(other, 0, -1, null);
        Tell(req, req.player, GameFriendMgr.MsgType.eMT_s2c_AddFriend, other, true);
        return string.Empty;
    }

    static object Bless(Request req)
    {
        string error;
        ServerPlayer other = Target(req, out error);
        return Ack(error != string.Empty ? error : BlessOne(req, other));
    }

    static object BlessAll(Request req)
    {
        int count = 0;
        foreach (ServerPlayer other in S(req.player).friends.ToArray())
        {
            if (!S(req.player).blessed.Contains(other) && BlessOne(req, other) == string.Empty)
            {
                count++;
            }
        }
        return Ack(count > 0 ? string.Empty : "error_friend_blessed");
    }

    /// <summary>
    /// Players with a role that the asker has no relation with, in random order.
    /// </summary>
    static object GetRecommended(Request req)
    {
        Social me = S(req.player);
        List<ServerPlayer> list = new List<ServerPlayer>();
        foreach (ServerPlayer p in Players(req.server))
        {
            if (p != req.player && !me.friends.Contains(p) && !me.asks.Contains(p) && !me.askOthers.Contains(p) && !me.blacks.Contains(p))
            {
                list.Insert(Random.Shared.Next(list.Count + 1), p);
            }
        }
        GameWorld.Msg_s2c_GetRecommendedFriendsAck ack = new GameWorld.Msg_s2c_GetRecommendedFriendsAck();
        ack.friends = list.GetRange(0, Math.Min(Recommended, list.Count)).ConvertAll(p => Info(p, req.player)).ToArray();
        return ack;
    }

    static object SearchFriend(Request req)
    {
        ServerPlayer other = ByName(req.server, req.Body<GameWorld.Msg_c2s_SearchFriend>().name);
        GameWorld.Msg_s2c_SearchFriendAck ack = new GameWorld.Msg_s2c_SearchFriendAck();
        ack.error = other == null ? "error_player_not_found" : string.Empty;
        ack.friend = other != null ? Info(other, req.player) : null;
        return ack;
    }

    /// <summary>
    /// A message goes to every connected player of its channel, the sender too; a private one to
    /// the named player and the sender. World messages past the day's free count cost a diamond.
    /// </summary>
    static object Chat(Request req)
    {
        GameWorld.Msg_c2s_Chat body = req.Body<GameWorld.Msg_c2s_Chat>();
        ServerObject player = req.player.Player;
        GameWorld.Msg_s2c_Chat chat = new GameWorld.Msg_s2c_Chat();
        chat.channel = body.channel;
        chat.player_id = player.id;
        chat.name = (string)player["name"];
        chat.vipLevel = player.Int("vipLevel");
        chat.content = body.content;
        chat.time = DateTime.Now.ToString("HH:mm");
        List<ServerPlayer> to = new List<ServerPlayer>();
        if (string.IsNullOrEmpty(body.content))
        {
            return null;
        }
        if (body.channel == (int)GameWorld.ChannelType.Private)
        {
            ServerPlayer other = ByName(req.server, body.name);
            if (other == req.player)
            {
                return ChatError("error_friend_self");
            }
            if (other == null || other.connection == null)
            {
                return ChatError(other == null ? "error_player_not_found" : "error_player_offline");
            }
            to.Add(other);
        }
        else if (body.channel == (int)GameWorld.ChannelType.World)
        {
            Social me = S(req.player);
            if (me.worldTalk > 0)
            {
                me.worldTalk--;
            }
            else if (!req.player.Pay(GamePlayer.ITEM_DIAMOND_ID, 1))
            {
                return ChatError("error_diamond");
            }
            GamePlayer.Msg_s2c_SyncWorldTalk talk = new GamePlayer.Msg_s2c_SyncWorldTalk();
            talk.free_worldtalk_count = me.worldTalk;
            player["free_worldtalk_count"] = me.worldTalk;
            req.SendPlayer(GamePlayer.MsgType.eMT_s2c_SyncWorldTalk, talk);
            foreach (ServerPlayer p in Players(req.server))
            {
                if (p != req.player && p.connection != null && !S(p).blacks.Contains(req.player))
                {
                    to.Add(p);
                }
            }
        }
        else if (body.channel == (int)GameWorld.ChannelType.Union && UnionRequests.Members(req.server, req.player).Count > 0)
        {
            to.AddRange(UnionRequests.Members(req.server, req.player).FindAll(p => p != req.player && p.connection != null));
        }
        else
        {
            // No union holds the player: union chat needs one, and the system channel is the server's.
            return ChatError("error_no_union");
        }
        foreach (ServerPlayer p in to)
        {
            req.server.Push(p, 1, (int)GameWorld.MsgType.eMT_s2c_ChatAck, chat);
        }
        return chat;
    }

    static object ChatError(string error)
    {
        GameWorld.Msg_s2c_Chat chat = new GameWorld.Msg_s2c_Chat();
        chat.channel = (int)GameWorld.ChannelType.System;
        chat.name = "System";
        chat.content = error;
        return chat;
    }

    /// <summary>
    /// One operators' command line: `mail <account> <title> <text> [<item id> <count> ...]` sends a
    /// mail, `code <code> [<item id> <count> ...]` makes a gift code, `notice <text>` sets the
    /// update server's notice; a word with spaces is quoted ("..."). Gives what to print.
    /// </summary>
    public static string Command(GameServer server, string line, UpdateServer update)
    {
        List<string> words = new List<string>();
        string[] parts = line.Split('"');
        for (int i = 0; i < parts.Length; i++)
        {
            if (i % 2 == 1)
            {
                words.Add(parts[i]);
            }
            else
            {
                words.AddRange(parts[i].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
            }
        }
        if (words.Count > 0 && words[0] == "notice")
        {
            update.Notice = string.Join(" ", words.GetRange(1, words.Count - 1));
            return "notice set";
        }
        int first = words.Count > 0 && words[0] == "mail" ? 4 : 2;
        int[] items = new int[Math.Max(0, words.Count - first)];
        for (int i = 0; i < items.Length; i++)
        {
            if (!int.TryParse(words[first + i], out items[i]))
            {
                return "not a number: " + words[first + i];
            }
        }
        if (words.Count >= 4 && words[0] == "mail")
        {
            return Mail(server, words[1], words[2], words[3], items) ?? "mail sent to " + words[1];
        }
        if (words.Count >= 2 && words[0] == "code")
        {
            AddGiftCode(server, words[1], items);
            return "code " + words[1] + " made";
        }
        return "unknown command: " + line + " (mail <account> <title> <text> [<item id> <count> ...], code <code> [<item id> <count> ...], notice <text>)";
    }

    /// <summary>
    /// The operators' mail: made in the account's mailbox and sent now (P 1, then MB 0) if the
    /// player is connected, else it is in the player's data at the next login. Items are id and
    /// count pairs of config_item; gold and diamonds are items 1 and 2. Gives an error, or null.
    /// </summary>
    public static string Mail(GameServer server, string account, string title, string text, int[] items)
    {
        ServerPlayer sp;
        if (!server.accounts.TryGetValue(account, out sp) || sp.Player == null)
        {
            return "no player for account " + account;
        }
        int count = server.tables.Count("config_item");
        List<object> list = new List<object>();
        for (int i = 0; i + 1 < items.Length; i += 2)
        {
            if (items[i] < 1 || items[i] > count || items[i + 1] <= 0)
            {
                return "no item " + items[i];
            }
            Dictionary<string, object> item = new Dictionary<string, object>();
            item["id"] = items[i];
            item["count"] = items[i + 1];
            list.Add(item);
        }
        ServerObject box = sp.Get(sp.Player.Link("MailBox"));
        ServerObject mail = sp.Create(ClassType.GameMail);
        mail["box"] = box.id;
        mail["from"] = "System";
        mail["title"] = title;
        mail["text"] = text;
        mail["date"] = DateTime.Now.ToString("yyyy-MM-dd HH:mm");
        mail["deleteTime"] = 0L;
        mail["state"] = 0;
        mail["gold"] = 0;
        mail["diamond"] = 0;
        mail["arena_money"] = 0;
        mail["union_money"] = 0;
        mail["items"] = list;
        // Newest first, as the client keeps them; the client adds it itself on MB 0.
        List<long> mails = new List<long>(box.Get<long[]>("mails"));
        mails.Insert(0, mail.id);
        box["mails"] = mails.ToArray();
        GameMailBox.Msg_s2c_AddMail add = new GameMailBox.Msg_s2c_AddMail();
        add.id = mail.id;
        server.Push(sp, box.id, (int)GameMailBox.MsgType.eMT_s2c_AddMail, add);
        return null;
    }

    /// <summary>
    /// Reading a mail takes its attachments into the package, once.
    /// </summary>
    static object ReadMail(Request req)
    {
        GameMailBox.Msg_s2c_ReadMailAck ack = new GameMailBox.Msg_s2c_ReadMailAck();
        ack.id = req.Body<GameMailBox.Msg_c2s_ReadMail>().id;
        ServerObject mail = req.player.Get(ack.id);
        if (mail == null || mail.type != ClassType.GameMail)
        {
            ack.error = "error_mail_not_found";
            return ack;
        }
        if (mail.Int("state") != 0)
        {
            ack.error = "error_mail_read";
            return ack;
        }
        foreach (Dictionary<string, object> item in mail.Get<List<object>>("items"))
        {
            req.player.AddItem(Convert.ToInt32(item["id"]), Convert.ToInt32(item["count"]));
        }
        mail["state"] = 1;
        req.player.Changed(mail);
        ack.error = string.Empty;
        return ack;
    }

    static object ChangeIcon(Request req)
    {
        GameWorld.Msg_s2c_ChangeIconAck ack = new GameWorld.Msg_s2c_ChangeIconAck();
        ack.icon = req.Body<GameWorld.Msg_c2s_ChangeIcon>().icon;
        ack.error = string.IsNullOrEmpty(ack.icon) ? "error_icon" : string.Empty;
        if (ack.error == string.Empty)
        {
            req.player.Player["icon"] = ack.icon;
            req.player.Changed(req.player.Player);
        }
        return ack;
    }

    /// <summary>
    /// Why a role can't take the name (trimmed): empty or taken; empty when it can.
    /// </summary>
    public static string NameError(GameServer server, string name)
    {
        return name == string.Empty ? "error_name_empty" : ByName(server, name) != null ? "error_name_exists" : string.Empty;
    }

    static object ChangeName(Request req)
    {
        GameWorld.Msg_s2c_ChangeNameAck ack = new GameWorld.Msg_s2c_ChangeNameAck();
        ack.name = (req.Body<GameWorld.Msg_c2s_ChangeName>().name ?? string.Empty).Trim();
        ack.error = NameError(req.server, ack.name);
        if (ack.error == string.Empty)
        {
            req.player.Player["name"] = ack.name;
            req.player.Changed(req.player.Player);
        }
        return ack;
    }

    static object SendQuestion(Request req)
    {
        GameWorld.Msg_c2s_SendQuestion body = req.Body<GameWorld.Msg_c2s_SendQuestion>();
        GameWorld.Msg_s2c_SendQuestionAck ack = new GameWorld.Msg_s2c_SendQuestionAck();
        ack.error = string.IsNullOrEmpty(body.msg) ? "error_question_empty" : string.Empty;
        if (ack.error == string.Empty)
        {
            S(req.player).questions.Add(body.title + ": " + body.msg);
            Console.WriteLine("feedback from {0}: {1}: {2}", req.player.account, body.title, body.msg);
        }
        return ack;
    }

    /// <summary>
    /// A gift code the operators made (the server's standard input): its items, id and count pairs.
    /// </summary>
    public static void AddGiftCode(GameServer server, string code, int[] items)
    {
        giftCodes.GetOrCreateValue(server)[code] = items;
    }

    /// <summary>
    /// A gift code gives its items once to each player.
    /// </summary>
    static object GetPlatformReward(Request req)
    {
        string code = req.Body<GameWorld.Msg_c2s_GetPlatformReward>().code ?? string.Empty;
        GameWorld.Msg_s2c_GetPlatformRewardAck ack = new GameWorld.Msg_s2c_GetPlatformRewardAck();
        int[] items;
        if (!giftCodes.GetOrCreateValue(req.server).TryGetValue(code, out items))
        {
            ack.error = "error_code";
            return ack;
        }
        if (!S(req.player).codes.Add(code))
        {
            ack.error = "error_code_used";
            return ack;
        }
        for (int i = 0; i + 1 < items.Length; i += 2)
        {
            req.player.AddItem(items[i], items[i + 1]);
        }
        ack.error = string.Empty;
        return ack;
    }

    static object BindAccount(Request req)
    {
        GameWorld.Msg_c2s_BindAccount body = req.Body<GameWorld.Msg_c2s_BindAccount>();
        GameWorld.Msg_s2c_BindAccountAck ack = new GameWorld.Msg_s2c_BindAccountAck();
        ack.error = string.IsNullOrEmpty(body.question) || string.IsNullOrEmpty(body.answer) ? "error_bind_empty" : string.Empty;
        if (ack.error == string.Empty)
        {
            S(req.player).question = body.question;
            S(req.player).answer = body.answer;
        }
        return ack;
    }

    /// <summary>
    /// A new role's caravans, one a row of config_plane, each carrying the role's team and flying.
    /// </summary>
    public static void Launch(ServerPlayer sp, Tables tables)
    {
        List<long> planes = new List<long>();
        List<long> cards = new List<long>(sp.Player.Get<long[]>("groups"));
        cards.RemoveAll(c => c == 0);
        for (int i = 0; i < tables.Count("config_plane"); i++)
        {
            ServerObject plane = sp.Create(ClassType.GamePlane);
            plane["cards"] = cards.ToArray();
            plane["flyTime"] = TradeFlight;
            plane["logs"] = new long[0];
            flights.Add(plane, new Flight { end = DateTime.Now.AddSeconds(TradeFlight) });
            planes.Add(plane.id);
        }
        sp.Player["planes"] = planes.ToArray();
    }

    public static int FlyTime(ServerObject plane)
    {
        Flight f;
        int left = flights.TryGetValue(plane, out f) ? (int)Math.Ceiling((f.end - DateTime.Now).TotalSeconds) : 0;
        plane["flyTime"] = Math.Max(0, left);
        return plane.Int("flyTime");
    }

    static int Power(ServerPlayer p, ServerObject plane)
    {
        int power = 0;
        foreach (long id in plane.Get<long[]>("cards"))
        {
            ServerObject c = p.Get(id);
            power += c != null ? c.Int("level") * c.Int("star") : 0;
        }
        return power;
    }

    /// <summary>
    /// Finds another player's caravan in flight and not yet robbed, at random, other than the one
    /// found last; each search counts against the day's.
    /// </summary>
    static object SearchPlane(Request req)
    {
        GameWorld.Msg_s2c_SearchPlaneAck ack = new GameWorld.Msg_s2c_SearchPlaneAck();
        Social me = S(req.player);
        if (me.searches >= SearchPerDay)
        {
            ack.search_count = me.searches;
            ack.error = "error_search_count";
            return ack;
        }
        List<KeyValuePair<ServerPlayer, ServerObject>> found = new List<KeyValuePair<ServerPlayer, ServerObject>>();
        foreach (ServerPlayer p in Players(req.server))
        {
            foreach (long id in p == req.player ? new long[0] : p.Player.Get<long[]>("planes"))
            {
                ServerObject plane = p.Get(id);
                Flight f;
                if (FlyTime(plane) > 0 && flights.TryGetValue(plane, out f) && !f.robbed)
                {
                    found.Add(new KeyValuePair<ServerPlayer, ServerObject>(p, plane));
                }
            }
        }
        if (found.Count > 1)
        {
            found.RemoveAll(kv => kv.Value.id == me.found);
        }
        me.searches++;
        req.player.Player["search_plane_count"] = me.searches;
        req.player.Changed(req.player.Player);
        ack.search_count = me.searches;
        if (found.Count == 0)
        {
            ack.error = "error_no_plane";
            return ack;
        }
        KeyValuePair<ServerPlayer, ServerObject> pick = found[Random.Shared.Next(found.Count)];
        me.found = pick.Value.id;
        ack.error = string.Empty;
        ack.pi = new GamePlane.PlaneInfo();
        ack.pi.id = pick.Value.id;
        ack.pi.flyTime = pick.Value.Int("flyTime");
        ack.playerInfo = Info(pick.Key, req.player).player;
        ack.fc = Power(pick.Key, pick.Value);
        return ack;
    }

    /// <summary>
    /// One of the player's caravans attacks another player's caravan in flight: the stronger
    /// team (levels times stars of the cards) wins, the defender on a tie. The winner takes a
    /// tenth of the victim's gold; both caravans keep a record, pushed to the victim.
    /// </summary>
    static object AttackPlane(Request req)
    {
        GameWorld.Msg_c2s_AttackPlane body = req.Body<GameWorld.Msg_c2s_AttackPlane>();
        GameWorld.Msg_s2c_AttackPlaneAck ack = new GameWorld.Msg_s2c_AttackPlaneAck();
        ServerObject mine = req.player.Get(body.my_planeId);
        ServerPlayer victim = null;
        foreach (ServerPlayer p in Players(req.server))
        {
            if (p != req.player && p.Get(body.planeId) != null)
            {
                victim = p;
            }
        }
        ServerObject target = victim != null ? victim.Get(body.planeId) : null;
        Flight f;
        if (mine == null || mine.type != ClassType.GamePlane || target == null || target.type != ClassType.GamePlane || FlyTime(target) == 0 || !flights.TryGetValue(target, out f))
        {
            ack.error = "error_no_plane";
            return ack;
        }
        if (f.robbed)
        {
            ack.error = "error_plane_robbed";
            return ack;
        }
        bool victory = Power(req.player, mine) > Power(victim, target);
        if (victory)
        {
            f.robbed = true;
            ack.gold = victim.Item(GamePlayer.ITEM_GOLD_ID) / 10;
            victim.AddItem(GamePlayer.ITEM_GOLD_ID, -ack.gold);
            req.player.AddItem(GamePlayer.ITEM_GOLD_ID, ack.gold);
        }
        Record(req.player, mine, req.player, victim, victory, true);
        Record(victim, target, req.player, victim, victory, false);
        req.server.Push(victim, 0, -1, null);
        ack.error = string.Empty;
        ack.scene = string.Empty;
        ack.video = string.Empty;
        return ack;
    }

    static void Record(ServerPlayer owner, ServerObject plane, ServerPlayer attacker, ServerPlayer target, bool victory, bool check)
    {
        ServerObject log = PvpRequests.Log(owner, attacker, target, victory, 0, string.Empty, string.Empty, check);
        List<long> logs = new List<long>(plane.Get<long[]>("logs"));
        logs.Insert(0, log.id);
        plane["logs"] = logs.ToArray();
        FlyTime(plane);
        owner.Changed(plane);
    }
}
