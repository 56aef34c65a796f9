using System;
using System.Buffers.Binary;
using System.IO;
using System.Text;

/// <summary>
/// A network message: the target object's id, the message type within that object's class, and
/// the body as fastJSON text. On the wire a message is one frame:
/// [int32 length of what follows][int64 id][int32 type][UTF-8 JSON body], little-endian.
/// </summary>
public class Msg
{
    public enum Message
    {
        MSG_GET_TASK_LIST = GamePlayer.MsgType.eMT_c2s_GetTaskList,
        MSG_GET_SELF_CHOUJIANG_LOGS = GamePlayer.MsgType.eMT_c2s_GetSelfChouJiangLogs,
        MSG_LUCKYCHOUJIANG = GameWorld.MsgType.eMT_c2s_LuckyChouJiang,
        MSG_GET_LUCKYCHOUJIANGINFO = GameWorld.MsgType.eMT_c2s_GetLuckyChouJiangInfo,
    }

    public const int HeaderSize = 12;
    public const int MaxFrameSize = 16 * 1024 * 1024;

    public long ID;
    public int Type;
    public string Body;

    public Msg() { }

    public Msg(long id, int type, object body)
    {
        ID = id;
        Type = type;
        BodyPraseFrom(body);
    }

    public void BodyPraseFrom(object body)
    {
        Body = body == null ? null : fastJSON.JSON.ToJSON(body);
    }

    public T BodyToObject<T>()
    {
        if (string.IsNullOrEmpty(Body) || Body == "null")
            return Activator.CreateInstance<T>();
        return fastJSON.JSON.ToObject<T>(Body);
    }

    public byte[] Encode()
    {
        byte[] body = Body == null ? new byte[0] : Encoding.UTF8.GetBytes(Body);
        MemoryStream ms = new MemoryStream(4 + HeaderSize + body.Length);
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(HeaderSize + body.Length);
        w.Write(ID);
        w.Write(Type);
        w.Write(body);
        return ms.ToArray();
    }

    /// <summary>
    /// Cuts one frame out of buf[offset..count). Returns null when the frame is not complete yet
    /// (offset is left alone); otherwise moves offset past the frame. A bad length throws IOException.
    /// </summary>
    public static Msg Decode(byte[] buf, ref int offset, int count)
    {
        if (count - offset < 4)
            return null;
        int len = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buf, offset, 4));
        if (len < HeaderSize || len > MaxFrameSize)
            throw new IOException("bad frame length " + len);
        if (count - offset - 4 < len)
            return null;
        Msg msg = new Msg();
        msg.ID = BinaryPrimitives.ReadInt64LittleEndian(new ReadOnlySpan<byte>(buf, offset + 4, 8));
        msg.Type = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(buf, offset + 12, 4));
        if (len > HeaderSize)
            msg.Body = Encoding.UTF8.GetString(buf, offset + 4 + HeaderSize, len - HeaderSize);
        offset += 4 + len;
        return msg;
    }
}
