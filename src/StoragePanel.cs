/*
 * Five filter tabs for the laboratory's storage list. Each tab records its classification in the
 * laboratory's storage popup, hides the laboratory's pop panels, turns a type number into the main
 * list through UILaboratory.IDN, and redraws it. UILaboratory must be open when a tab is clicked.
 */
using UnityEngine;

public class StoragePanel : MonoBehaviour
{
    // Filter tabs in the order all, parts, equipments, props, gems.
    public GameObject[] tab;

    void Start()
    {
        UIEventListener.Get(tab[0]).onClick = OnAll;
        UIEventListener.Get(tab[1]).onClick = OnParts;
        UIEventListener.Get(tab[2]).onClick = OnEquipments;
        UIEventListener.Get(tab[3]).onClick = OnProps;
        UIEventListener.Get(tab[4]).onClick = OnDiam;
    }

    public void SetAct(bool b)
    {
        this.gameObject.SetActive(b);
    }

    void Show(int classfiy, int type)
    {
        UILaboratory lab = UILaboratory.Instance;
        lab.popstoragepanel.sltclassfiy = classfiy;
        // The pop panels are hidden before the list changes, so none stays over the new list.
        lab.poppanels.SetActive(false);
        lab.mainshowlist = UILaboratory.IDN(type);
        lab.Frush(lab.mainshowlist);
    }

    public void OnAll(GameObject go)
    {
        Show(0, 0);
    }

    public void OnParts(GameObject go)
    {
        // The tab index and the type number passed to IDN are separate values, and they differ for
        // parts and gems.
        Show(1, 4);
    }

    public void OnEquipments(GameObject go)
    {
        Show(2, 2);
    }

    public void OnProps(GameObject go)
    {
        Show(3, 3);
    }

    public void OnDiam(GameObject go)
    {
        Show(4, 8);
    }
}
