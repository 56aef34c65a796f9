namespace battle
{
    /// <summary>
    /// Damage.flag, saved as its number.
    /// </summary>
    public enum DamageType
    {
        Damage = 0,
        Cure = 1,
        Critical = 2,
        Eva = 3,
    }
}
