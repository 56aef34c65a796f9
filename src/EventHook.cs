/// <summary>
/// Global flag that PopCommunicationPanel.OnChatAck raises when a world-channel chat message
/// arrives.
/// </summary>
public static class EventHook
{
    public static bool havenewmsg;
}
