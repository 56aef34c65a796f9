using System.Collections.Generic;

/// <summary>
/// The player's inventory: items holds the count of each item at index item id - 1, cards the
/// player's robot cards.
/// </summary>
public class GamePackage : NetObject
{
    public int[] items = new int[0];
    public List<GameCard> cards = new List<GameCard>();

    public override int GetClassType()
    {
        return ClassType.GamePackage;
    }

    /// <summary>
    /// Item id 0 (a recipe's unused material, UILaboratory.GetItemComCount) is held 0 times.
    /// </summary>
    public int ItemNumber(int itemId)
    {
        return itemId >= 1 && itemId <= items.Length ? items[itemId - 1] : 0;
    }

    /// <summary>
    /// Cards are links; an id that does not resolve is left out.
    /// </summary>
    public override void OnSerialize(bool load, Serialize owner, Document.SNode node)
    {
        if (load)
        {
            items = node.get("items", items);
            long[] ids = node.get("cards", new long[0]);
            cards.Clear();
            for (int i = 0; i < ids.Length; i++)
            {
                GameCard card = owner.ResolveLinkID(ids[i]) as GameCard;
                if (card != null)
                {
                    cards.Add(card);
                }
            }
        }
        else
        {
            node.put("items", items);
            long[] ids = new long[cards.Count];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = owner.SaveLinkID(cards[i]);
            }
            node.put("cards", ids);
        }
    }
}
