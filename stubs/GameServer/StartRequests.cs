// Part of the stand-in game server: the start path's answers (ping, login, role creation) and the requests the client sends on login.
using System.Collections.Generic;

/// <summary>
/// Login finds or makes the account, role creation builds the player; any language setting is
/// taken (the friend lists are answered in SocialRequests).
/// </summary>
public static class StartRequests
{
    public static void Register(GameServer server)
    {
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_Ping, req => new object());
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_Login, Login);
        server.On(ClassType.GameWorld, (int)GameWorld.MsgType.eMT_c2s_CreatePlayer, CreatePlayer);
        server.On(ClassType.GamePlayer, (int)GamePlayer.MsgType.eMT_c2s_SettingLanguage, req =>
        {
            GamePlayer.Msg_c2s_SettingLanguageAck language = new GamePlayer.Msg_c2s_SettingLanguageAck();
            language.error = string.Empty;
            return language;
        });
    }

    static object Login(Request req)
    {
        GameWorld.Msg_c2s_Login body = req.Body<GameWorld.Msg_c2s_Login>();
        GameWorld.Msg_s2c_LoginAck ack = new GameWorld.Msg_s2c_LoginAck();
        string name = body.visitor ? body.visitor_name : body.user;
        Dictionary<string, ServerPlayer> accounts = req.server.accounts;
        ServerPlayer a;
        if (!accounts.TryGetValue(name, out a))
        {
            a = new ServerPlayer();
            a.accountId = accounts.Count + 1;
            a.account = name;
            a.password = body.password;
            accounts[name] = a;
        }
        else if (!body.visitor && a.password != body.password)
        {
            ack.result = "error_password";
            return ack;
        }
        req.connection.player = a;
        a.connection = req.connection;
        ack.account_id = a.accountId;
        ack.visitor = body.visitor;
        // No player data: a new account, and the client goes on to role creation.
        if (a.Player != null)
        {
            // The caravans' time left is the one of this moment.
            foreach (long id in a.Player.Get<long[]>("planes"))
            {
                SocialRequests.FlyTime(a.Get(id));
            }
            ack.playerData = a.PlayerData();
        }
        return ack;
    }

    static object CreatePlayer(Request req)
    {
        GameWorld.Msg_s2c_CreatePlayerAck ack = new GameWorld.Msg_s2c_CreatePlayerAck();
        ServerPlayer a = req.player;
        if (a == null)
        {
            return null;
        }
        if (a.Player != null)
        {
            ack.result = "error_player_exists";
            return ack;
        }
        GameWorld.Msg_c2s_CreatePlayer body = req.Body<GameWorld.Msg_c2s_CreatePlayer>();
        body.name = (body.name ?? string.Empty).Trim();
        // A name empty or taken is refused as change-name refuses it.
        ack.result = SocialRequests.NameError(req.server, body.name);
        if (ack.result != string.Empty)
        {
            return ack;
        }
        req.server.builder.Build(a, body);
        ack.playerData = a.PlayerData();
        return ack;
    }
}
