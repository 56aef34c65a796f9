namespace battle
{
    /// <summary>
    /// Action.type. The numbers are those the Action subclasses set; the older names used by
    /// GameMapFactory, GameMapFB and TestGame stand for the same numbers.
    /// </summary>
    public enum ActionType
    {
        UseSkill = 0,
        AddState = 1,
        RemoveState = 2,
        AddTun = 3,
        Move = 4,
        BattleEnd = 5,
        Wait = 6,
        Summon = 7,
        Back = 8,

        ActionUseSkill = UseSkill,
        ActionBattleResult = BattleEnd,

        SKILL = UseSkill,
        MOVE = Move,
        WIN = BattleEnd,
        CHANGE_TUN = AddTun,
    }
}
