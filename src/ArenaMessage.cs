public static class ArenaMessage
{
    /// <summary>
    /// Other names for GameArenaMember.MsgType values; cancelling the ready state is leaving.
    /// </summary>
    public enum PlayerMessage
    {
        ArenaMemberStart = GameArenaMember.MsgType.eMT_c2s_Start,
        ArenaMemberReady = GameArenaMember.MsgType.eMT_c2s_Ready,
        ArenaMemberCancelReady = GameArenaMember.MsgType.eMT_c2s_Leave,
    }
}
