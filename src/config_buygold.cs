/// <summary>
/// An empty class with no fields or methods; its instances hold nothing of their own.
/// </summary>
public class config_buygold
{
}
