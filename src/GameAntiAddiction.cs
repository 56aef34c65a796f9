/*
 * Client side of an anti-addiction notice: NotifyAntiAddiction wraps the noadult flag in a message
 * and sends it through the shared client under this object's ID.
 */
using LitJson;

public class GameAntiAddiction : NetObject
{
    public GamePlayer Owner;

    public class MSg_c2s_NotifyAntiAddiction
    {
        public bool noadult;
    }

    /// <summary>
    /// The position of each enum member is the message code that goes over the wire.
    /// </summary>
    enum MsgType
    {
        eMT_c2s_NotifyAntiAddiction,
    }

    override public int GetClassType()
    {
        return (int)ClassType.ClassType_GameAntiAddiction;
    }

    public void NotifyAntiAddiction(bool noadult)
    {
        var msg = new MSg_c2s_NotifyAntiAddiction();
        msg.noadult = noadult;

        Client.Instance.SendMessage(GetID(), (int)MsgType.eMT_c2s_NotifyAntiAddiction, msg);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
