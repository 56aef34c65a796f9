/// <summary>
/// Other names for MsgType values: CreatePlayer, EnterLevel and BindAccount go to GameWorld,
/// CheckActivityLevel to the player.
/// </summary>
public enum eMsgOperate
{
    C2S_CreatePlayer = GameWorld.MsgType.eMT_c2s_CreatePlayer,
    C2S_EnterLevel = GameWorld.MsgType.eMT_c2s_EnterLevel,
    C2S_BindAccount = GameWorld.MsgType.eMT_c2s_BindAccount,
    C2S_CheckActivityLevel = GamePlayer.MsgType.eMT_c2s_CheckActivityLevel,
}
