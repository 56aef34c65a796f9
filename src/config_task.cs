/// <summary>
/// Adds to what Task provides: a Goto string, exp, four item and num pairs, and a card id with its
/// star.
/// </summary>
public class config_task : Task
{
    public string Goto;
    public int exp;
    public int item1;
    public int num1;
    public int item2;
    public int num2;
    public int item3;
    public int num3;
    public int item4;
    public int num4;
    public int cardId;
    public int cardStar;
}
