// Indexes of GamePlayer.open_states, under the names of GamePlayer.Functions.
public enum eDataType
{
    E_TRIAL = (int)GamePlayer.Functions.Arena,
    E_ACTIVITY = (int)GamePlayer.Functions.Activity,
    E_VFIGHT = (int)GamePlayer.Functions.VFight,
    E_UNION = (int)GamePlayer.Functions.Union,
    E_REAL_TIME_JJC = (int)GamePlayer.Functions.RealTimeArena,
    E_EVOLUTION = (int)GamePlayer.Functions.SuperEvolution,
}
