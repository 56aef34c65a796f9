/// <summary>
/// What the Client reports to: the connection result and every message received.
/// </summary>
public interface IClientCallback
{
    void NotifyConnectionResult(bool result, string why);
    void ProcessNetMessage(Msg msg);
}
