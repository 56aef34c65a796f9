/// <summary>
/// Marks what a battler can be built from (GameCard).
/// </summary>
public interface IBattler
{
}
