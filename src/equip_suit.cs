using System.Collections.Generic;

/// <summary>
/// An equipment suit, built by DataSet: the suit id and the item ids of its pieces.
/// </summary>
public class equip_suit
{
    public int suit;
    public List<int> items;
}
