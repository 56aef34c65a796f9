/*
 * Shows an info pop-up with name, price and description for a reward or card slot while the slot
 * is held, and hides it on release; the public fields are filled by whoever creates the slot.
 */
using UnityEngine;

public class CallGainProps : MonoBehaviour {

	public GameObject introduce;
	public UILabel    namenum;
    public UILabel    price;
	public UILabel    description;
    public int        itemid;
	public int        cardid;
	public int        cardStar;
	public int        number;
    public GameCard   card;
    public GameObject SEObj;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// NGUI calls OnPress with true on press and false on release, so the introduce panel is
	/// visible only while the slot is held.
	/// </summary>
	void OnPress(bool bl)
	{
        if (bl)
        {
            introduce.SetActive(true);
            // The fields pick one of three displays. A card with itemid 0 shows the card's own
            // name and description. A card with a nonzero itemid shows owned versus needed counts
            // of the card's star item, e.g. "3/10". No card shows the item by itemid with number
            // and sale price, so itemid must then be valid.
            if (card != null && itemid == 0)
            {
                namenum.text     = string.Format("{0}", card.GetName());
                price.text       = string.Empty;
                description.text = card.GetDescription();
            }
            else if (card != null && itemid != 0)
            {
                namenum.text     = string.Format("{0}/{1}", GamePlayer.LocalPlayer.Package.ItemNumber(card.GetCardSS()), card.GetAddStarItemCount());
                price.text       = string.Empty;
                description.text = DataSet.GetItem(itemid).description;
            }
            else
            {
                namenum.text     = string.Format("{0}X{1}",DataSet.GetItem(itemid).name, number);
                price.text       = string.Format(DataSet.text("ui_sale_price_1"),DataSet.GetItem(itemid).price);
                description.text = DataSet.GetItem(itemid).description;
            }
        }
        else
        {
            introduce.SetActive(false);
        }
	}
}
