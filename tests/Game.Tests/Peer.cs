using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Another player: a raw client speaking the frames on its own connection, with a role of its
/// own made with W 12 and W 14; every frame the server sends it is kept in order.
/// </summary>
public class Peer : IDisposable
{
    readonly TcpClient tcp;
    readonly List<Msg> got = new List<Msg>();
    public readonly ServerPlayer player;

    public Peer(GameServer game, string account, string name)
    {
        tcp = new TcpClient("127.0.0.1", game.Port);
        new Thread(Read) { IsBackground = true }.Start();
        GameWorld.Msg_c2s_Login login = new GameWorld.Msg_c2s_Login();
        login.user = account;
        login.password = "pw";
        Send(1, (int)GameWorld.MsgType.eMT_c2s_Login, login);
        Wait(1, (int)GameWorld.MsgType.eMT_s2c_LoginAck);
        GameWorld.Msg_c2s_CreatePlayer role = new GameWorld.Msg_c2s_CreatePlayer();
        role.name = name;
        role.icon = "icon";
        Send(1, (int)GameWorld.MsgType.eMT_c2s_CreatePlayer, role);
        Wait(1, (int)GameWorld.MsgType.eMT_s2c_CreatePlayerAck);
        lock (game.accounts)
        {
            player = game.accounts[account];
        }
    }

    public long Id(int classType)
    {
        return player.objects.Find(o => o.type == classType).id;
    }

    public long[] Team
    {
        get { return new long[] { Id(ClassType.GameCard) }; }
    }

    public void Send(long id, int type, object body)
    {
        byte[] frame = new Msg(id, type, body).Encode();
        tcp.GetStream().Write(frame, 0, frame.Length);
    }

    /// <summary>
    /// Sends and waits for the answer to the same object, type + 1.
    /// </summary>
    public T Ask<T>(long id, int type, object body)
    {
        Send(id, type, body);
        return Wait(id, type + 1).BodyToObject<T>();
    }

    /// <summary>
    /// Sends and gives the error of the answer (type + 1), null where it has none.
    /// </summary>
    public string Error(long id, int type, object body)
    {
        Send(id, type, body);
        return fastJSON.JSON.Parse(Wait(id, type + 1).Body) is Dictionary<string, object> d ? (string)d["error"] : null;
    }

    /// <summary>
    /// The next frame of that id and type not yet taken, within five seconds.
    /// </summary>
    public Msg Wait(long id, int type)
    {
        return Until(f => f.ID == id && f.Type == type);
    }

    /// <summary>
    /// The next frame not yet taken that matches, within five seconds.
    /// </summary>
    public Msg Until(Predicate<Msg> match)
    {
        for (int i = 0; i < 500; i++)
        {
            lock (got)
            {
                Msg m = got.Find(match);
                if (m != null)
                {
                    got.Remove(m);
                    return m;
                }
            }
            Thread.Sleep(10);
        }
        throw new TimeoutException("no frame that matches");
    }

    void Read()
    {
        byte[] buf = new byte[1 << 20];
        int count = 0, n;
        try
        {
            while ((n = tcp.GetStream().Read(buf, count, buf.Length - count)) > 0)
            {
                count += n;
                int offset = 0;
                Msg m;
                while ((m = Msg.Decode(buf, ref offset, count)) != null)
                {
                    lock (got)
                    {
                        got.Add(m);
                    }
                }
                Buffer.BlockCopy(buf, offset, buf, 0, count - offset);
                count -= offset;
            }
        }
        catch (Exception)
        {
        }
    }

    public void Dispose()
    {
        tcp.Close();
    }
}
