/// <summary>
/// Declares nothing, so instances carry no data of their own.
/// </summary>
public class config_tip
{
}
