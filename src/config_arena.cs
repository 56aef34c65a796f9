/// <summary>
/// Declares no members, so an instance carries no data beyond what object provides.
/// </summary>
public class config_arena
{
}
