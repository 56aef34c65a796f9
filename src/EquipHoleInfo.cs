/*
 * One gem hole of a card's equipment. It remembers the card, the equipment and slot positions, the
 * hole type and the gem in it, and shows that gem's icon. A click opens PopDiamBag for the hole.
 */
using UnityEngine;

public class EquipHoleInfo : MonoBehaviour
{
    public UITexture diamimage;
    GameCard card;
    int eqpos;
    int soltpos;
    int holetype;
    int diamondid;

    public void HoleInfomation(GameCard c, int e1, int s1, int type, int id)
    {
        card = c;
        eqpos = e1;
        soltpos = s1;
        holetype = type;
        diamondid = id;
        // An id of 0 means an empty hole, and the image is cleared.
        diamimage.mainTexture = id != 0 ? ResourceManager.LoadIcon(DataSet.GetItem(id).icon) : null;
    }

    public void OnClick()
    {
        PopDiamBag.diamtype = holetype;
        PopDiamBag.Open(card, eqpos, soltpos, diamondid);
    }
}
