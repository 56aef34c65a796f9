/// <summary>
/// An empty class; an instance carries no fields of its own.
/// </summary>
public class config_plane
{
}
