// Stand-in for the game server: accounts and players in memory, login, role creation, ping and the start screens' requests over TCP on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

/// <summary>
/// Reads frames [int32 length][int64 object id][int32 message type][UTF-8 JSON body] and answers
/// on the same object id with type + 1. A message it has no answer for is logged and kept in
/// Received.
/// </summary>
public class GameServer
{
    class Account
    {
        public int id;
        public string password;
        public JSDocument.JSNode player;
    }

    public readonly int Port;
    public readonly List<Msg> Received = new List<Msg>();
    readonly TcpListener listener;
    readonly PlayerBuilder builder;
    readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
    readonly List<TcpClient> sessions = new List<TcpClient>();

    public GameServer(int port, string dataDir)
    {
        builder = new PlayerBuilder(dataDir);
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Stop();
    }

    /// <summary>
    /// Ends every open connection, as a server restart would; new connections are still accepted.
    /// </summary>
    public void DropSessions()
    {
        lock (sessions)
        {
            foreach (TcpClient client in sessions)
            {
                client.Client.Shutdown(SocketShutdown.Both);
            }
        }
    }

    void Serve()
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            lock (sessions)
            {
                sessions.Add(client);
            }
            // A session blocks on its socket, so it has a thread of its own.
            new Thread(() => Session(client)) { IsBackground = true }.Start();
        }
    }

    void Session(TcpClient client)
    {
        Account account = null;
        byte[] buf = new byte[65536];
        int count = 0;
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                int n;
                while ((n = stream.Read(buf, count, buf.Length - count)) > 0)
                {
                    count += n;
                    int offset = 0;
                    Msg msg;
                    while ((msg = Msg.Decode(buf, ref offset, count)) != null)
                    {
                        Msg reply;
                        lock (accounts)
                        {
                            reply = Answer(msg, ref account);
                        }
                        if (reply != null)
                        {
                            byte[] frame = reply.Encode();
                            stream.Write(frame, 0, frame.Length);
                        }
                    }
                    Buffer.BlockCopy(buf, offset, buf, 0, count - offset);
                    count -= offset;
                    if (count == buf.Length)
                    {
                        Array.Resize(ref buf, buf.Length * 2);
                    }
                }
            }
            catch (IOException)
            {
            }
            lock (sessions)
            {
                sessions.Remove(client);
            }
        }
    }

    Msg Answer(Msg msg, ref Account account)
    {
        Console.WriteLine("recv id={0} type={1} {2}", msg.ID, msg.Type, msg.Body);
        lock (Received)
        {
            Received.Add(msg);
        }
        if (msg.ID != 1)
        {
            return account != null && account.player != null ? AnswerObject(msg, ClassOf(account.player, msg.ID)) : null;
        }
        switch ((GameWorld.MsgType)msg.Type)
        {
            case GameWorld.MsgType.eMT_c2s_Ping:
                return new Msg(msg.ID, (int)GameWorld.MsgType.eMT_s2c_PingAck, null);
            case GameWorld.MsgType.eMT_c2s_Login:
                return new Msg(msg.ID, (int)GameWorld.MsgType.eMT_s2c_LoginAck, Login(msg.BodyToObject<GameWorld.Msg_c2s_Login>(), ref account));
            case GameWorld.MsgType.eMT_c2s_CreatePlayer:
                if (account == null)
                {
                    return null;
                }
                return new Msg(msg.ID, (int)GameWorld.MsgType.eMT_s2c_CreatePlayerAck, CreatePlayer(msg.BodyToObject<GameWorld.Msg_c2s_CreatePlayer>(), account));
            case GameWorld.MsgType.eMT_c2s_GetTurnInfo:
                GameWorld.Msg_c2s_TurnInfoAck turn = new GameWorld.Msg_c2s_TurnInfoAck();
                turn.zhuanpan_reward_record = new int[0];
                return new Msg(msg.ID, (int)GameWorld.MsgType.eMT_s2c_GetTurnInfoAck, turn);
        }
        return null;
    }

    /// <summary>
    /// Requests to the player's own objects: the friend manager's lists are empty, the player has
    /// no news, and any language setting is taken.
    /// </summary>
    Msg AnswerObject(Msg msg, int classType)
    {
        if (classType == ClassType.GameFriendMgr)
        {
            switch ((GameFriendMgr.MsgType)msg.Type)
            {
                case GameFriendMgr.MsgType.eMT_c2s_GetFriendList:
                case GameFriendMgr.MsgType.eMT_c2s_GetAskList:
                case GameFriendMgr.MsgType.eMT_c2s_GetBlackList:
                case GameFriendMgr.MsgType.eMT_c2s_GetAskOtherList:
                    GameFriendMgr.Msg_s2c_GetPlayerInfoList list = new GameFriendMgr.Msg_s2c_GetPlayerInfoList();
                    list.pi = new GameFriendMgr.Friend[0];
                    return new Msg(msg.ID, msg.Type + 1, list);
            }
        }
        else if (classType == ClassType.GamePlayer)
        {
            switch ((GamePlayer.MsgType)msg.Type)
            {
                case GamePlayer.MsgType.eMT_c2s_CheckNewInfo:
                    GamePlayer.Msg_s2c_CheckNewInfoAck news = new GamePlayer.Msg_s2c_CheckNewInfoAck();
                    news.pay_reward = new int[0];
                    return new Msg(msg.ID, (int)GamePlayer.MsgType.eMT_s2c_CheckNewInfoAck, news);
                case GamePlayer.MsgType.eMT_c2s_SettingLanguage:
                    GamePlayer.Msg_c2s_SettingLanguageAck language = new GamePlayer.Msg_c2s_SettingLanguageAck();
                    language.error = string.Empty;
                    return new Msg(msg.ID, (int)GamePlayer.MsgType.eMT_s2c_SettingLanguageAck, language);
            }
        }
        return null;
    }

    static int ClassOf(JSDocument.JSNode player, long id)
    {
        foreach (Document.SNode node in player.getChildren("classTypes"))
        {
            if (node.get("__id", (long)0) == id)
            {
                return node.get("__type", 0);
            }
        }
        return 0;
    }

    GameWorld.Msg_s2c_LoginAck Login(GameWorld.Msg_c2s_Login req, ref Account account)
    {
        GameWorld.Msg_s2c_LoginAck ack = new GameWorld.Msg_s2c_LoginAck();
        string name = req.visitor ? req.visitor_name : req.user;
        Account a;
        if (!accounts.TryGetValue(name, out a))
        {
            a = new Account();
            a.id = accounts.Count + 1;
            a.password = req.password;
            accounts[name] = a;
        }
        else if (!req.visitor && a.password != req.password)
        {
            ack.result = "error_password";
            return ack;
        }
        account = a;
        ack.account_id = a.id;
        ack.visitor = req.visitor;
        // No player data: a new account, and the client goes on to role creation.
        if (a.player != null)
        {
            ack.playerData = Encoding.UTF8.GetBytes(a.player.toJSONString());
        }
        return ack;
    }

    GameWorld.Msg_s2c_CreatePlayerAck CreatePlayer(GameWorld.Msg_c2s_CreatePlayer req, Account account)
    {
        GameWorld.Msg_s2c_CreatePlayerAck ack = new GameWorld.Msg_s2c_CreatePlayerAck();
        if (account.player != null)
        {
            ack.result = "error_player_exists";
            return ack;
        }
        account.player = builder.Build(account.id, req);
        ack.playerData = Encoding.UTF8.GetBytes(account.player.toJSONString());
        return ack;
    }
}
