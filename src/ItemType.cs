/// <summary>
/// Item category numbers; only the equipment category, 1, is declared.
/// </summary>
public enum ItemType
{
    eIT_Equip = 1,
}
