/*
 * A slot for one item id. PropsInfo shows the item's icon and how many the local player holds. A
 * click passes the id to PopDiamBag or to UILaboratory, whichever is open.
 */
using UnityEngine;

public class CallProps : MonoBehaviour
{
    public UITexture propsimage;
    public UILabel propsnum;
    public UISprite canmark;
    public int index;

    public void PropsInfo()
    {
        propsimage.mainTexture = ResourceManager.LoadIcon(DataSet.GetItem(index).icon);
        propsnum.text = GamePlayer.LocalPlayer.Package.ItemNumber(index).ToString();
    }

    public void OnClick()
    {
        // PopDiamBag comes first, so while it is open the laboratory is never touched.
        if (PopDiamBag.Instance != null)
        {
            PopDiamBag.ItemID = index;
            PopDiamBag.Instance.DelegateDiamOnEquip();
            return;
        }
        if (UILaboratory.Instance != null)
        {
            UILaboratory lab = UILaboratory.Instance;
            lab.propsid = index;
            lab.poppanels.SetActive(true);
            // Exactly one of the three pop panels shows, chosen by the laboratory's tab index 0, 1
            // or 2; any other index hides all three.
            lab.popstoragepanel.gameObject.SetActive(lab.index == 0);
            lab.poppartspanel.gameObject.SetActive(lab.index == 1);
            lab.popequipmentpanel.gameObject.SetActive(lab.index == 2);
        }
    }
}
