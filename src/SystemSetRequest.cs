/// <summary>
/// Sends the saved language to the server as its enum number, addressed to the local player.
/// </summary>
public static class SystemSetRequest
{
    public static void SendSettingLanguage()
    {
        GamePlayer.Msg_c2s_SettingLanguage msg = new GamePlayer.Msg_c2s_SettingLanguage();
        msg.type = (int)Engine.Setting.langulage;
        Client.Instance.SendMessage(GamePlayer.LocalPlayer.GetID(), (int)GamePlayer.MsgType.eMT_c2s_SettingLanguage, msg);
    }
}
