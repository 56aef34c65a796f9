/// <summary>
/// Six int fields, id through texiao, with no methods.
/// </summary>
public class config_turn
{
    public int id;
    public int cardId;
    public int star;
    public int itemId;
    public int number;
    public int texiao;
}
