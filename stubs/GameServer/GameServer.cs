// Stand-in for the game server: accounts and players in memory, over TCP on 127.0.0.1; the answers are in the *Requests classes beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Reads frames [int32 length][int64 object id][int32 message type][UTF-8 JSON body] and hands
/// each to the handler registered for the target's class and the message type; the answer goes
/// to the same object id, with type + 1 unless the handler says otherwise, after the syncs. A
/// message it has no answer for is logged and kept in Received. Every class named *Requests
/// registers its handlers through a static Register(GameServer).
/// </summary>
public class GameServer
{
    public delegate object Handler(Request req);

    /// <summary>
    /// One client's connection and the player logged in on it.
    /// </summary>
    public class Connection
    {
        public readonly TcpClient client;
        public ServerPlayer player;

        public Connection(TcpClient client)
        {
            this.client = client;
        }

        public void Write(List<Msg> frames)
        {
            lock (this)
            {
                try
                {
                    foreach (Msg m in frames)
                    {
                        byte[] frame = m.Encode();
                        client.GetStream().Write(frame, 0, frame.Length);
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    public readonly int Port;
    public readonly List<Msg> Received = new List<Msg>();
    public readonly Tables tables;
    public readonly PlayerBuilder builder;
    public readonly Dictionary<string, ServerPlayer> accounts = new Dictionary<string, ServerPlayer>();
    /// <summary>
    /// Objects that belong to no single player (a union, the world boss), by id.
    /// </summary>
    public readonly Dictionary<long, ServerObject> shared = new Dictionary<long, ServerObject>();
    readonly Dictionary<long, Handler> handlers = new Dictionary<long, Handler>();
    /// <summary>
    /// Run when a logged-in player's connection closes, as a request of that player's with no message.
    /// </summary>
    public Action<Request> Closed;
    readonly TcpListener listener;
    readonly List<Connection> sessions = new List<Connection>();

    public GameServer(int port, string dataDir)
    {
        tables = new Tables(dataDir);
        builder = new PlayerBuilder(tables);
        foreach (Type t in typeof(GameServer).Assembly.GetTypes())
        {
            if (t.Name.EndsWith("Requests"))
            {
                t.GetMethod("Register").Invoke(null, new object[] { this });
            }
        }
        listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void On(int classType, int msgType, Handler handler)
    {
        handlers[((long)classType << 32) | (uint)msgType] = handler;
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
            foreach (Connection c in sessions)
            {
                c.client.Client.Shutdown(SocketShutdown.Both);
            }
        }
    }

    /// <summary>
    /// Sends to another player what its objects' changes and the given frame make, if connected.
    /// </summary>
    public void Push(ServerPlayer p, long id, int type, object body)
    {
        List<Msg> frames = new List<Msg>();
        p.Flush(frames);
        if (type >= 0)
        {
            frames.Add(new Msg(id, type, body));
        }
        if (p.connection != null)
        {
            p.connection.Write(frames);
        }
    }

    public ServerObject Find(ServerPlayer p, long id)
    {
        ServerObject o = p != null ? p.Get(id) : null;
        if (o == null)
        {
            shared.TryGetValue(id, out o);
        }
        return o;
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
            Connection c = new Connection(client);
            lock (sessions)
            {
                sessions.Add(c);
            }
            // A session blocks on its socket, so it has a thread of its own.
            new Thread(() => Session(c)) { IsBackground = true }.Start();
        }
    }

    void Session(Connection c)
    {
        byte[] buf = new byte[65536];
        int count = 0;
        using (c.client)
        {
            try
            {
                NetworkStream stream = c.client.GetStream();
                int n;
                while ((n = stream.Read(buf, count, buf.Length - count)) > 0)
                {
                    count += n;
                    int offset = 0;
                    Msg msg;
                    while ((msg = Msg.Decode(buf, ref offset, count)) != null)
                    {
                        List<Msg> frames;
                        lock (accounts)
                        {
                            frames = Answer(msg, c);
                        }
                        c.Write(frames);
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
            lock (accounts)
            {
                if (c.player != null && c.player.connection == c)
                {
                    c.player.connection = null;
                    Closed?.Invoke(new Request(this, c, new Msg(0, 0, null)));
                }
            }
            lock (sessions)
            {
                sessions.Remove(c);
            }
        }
    }

    List<Msg> Answer(Msg msg, Connection c)
    {
        Console.WriteLine("recv id={0} type={1} {2}", msg.ID, msg.Type, msg.Body);
        lock (Received)
        {
            Received.Add(msg);
        }
        Request req = new Request(this, c, msg);
        int classType = ClassType.GameWorld;
        if (msg.ID != 1)
        {
            ServerObject target = c.player != null && c.player.Player != null ? Find(c.player, msg.ID) : null;
            classType = target != null ? target.type : 0;
        }
        Handler handler;
        if (!handlers.TryGetValue(((long)classType << 32) | (uint)msg.Type, out handler))
        {
            Console.WriteLine("no answer for class {0} type {1}", classType, msg.Type);
            return req.frames;
        }
        object ack = handler(req);
        if (c.player != null && c.player.Player != null)
        {
            c.player.Flush(req.frames);
        }
        if (ack != null)
        {
            req.frames.Add(new Msg(msg.ID, req.ackType, ack));
        }
        return req.frames;
    }
}
