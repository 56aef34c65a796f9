/// <summary>
/// Declares no fields or methods, so it holds no data of its own.
/// </summary>
public class config_monster
{
}
