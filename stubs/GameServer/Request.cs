// Part of the stand-in game server: one request being answered, and the frames of its answer.
using System.Collections.Generic;

/// <summary>
/// What a handler gets: the message, the connection's player (null before login) and the frames
/// sent back in order. What the request created or changed goes out before each frame it sends
/// and before the ack.
/// </summary>
public class Request
{
    public readonly GameServer server;
    public readonly GameServer.Connection connection;
    public readonly Msg msg;
    public readonly List<Msg> frames = new List<Msg>();
    public int ackType;

    public Request(GameServer server, GameServer.Connection connection, Msg msg)
    {
        this.server = server;
        this.connection = connection;
        this.msg = msg;
        ackType = msg.Type + 1;
    }

    public ServerPlayer player
    {
        get { return connection.player; }
    }

    public T Body<T>()
    {
        return msg.BodyToObject<T>();
    }

    public void Send(long id, int type, object body)
    {
        if (player != null)
        {
            player.Flush(frames);
        }
        frames.Add(new Msg(id, type, body));
    }

    public void SendPlayer(GamePlayer.MsgType type, object body)
    {
        Send(player.Player.id, (int)type, body);
    }

    /// <summary>
    /// A frame to the requester goes with the answer; to another player, pushed to its connection.
    /// </summary>
    public void SendTo(ServerPlayer to, long id, int type, object body)
    {
        if (to == player)
        {
            Send(id, type, body);
        }
        else
        {
            server.Push(to, id, type, body);
        }
    }
}
