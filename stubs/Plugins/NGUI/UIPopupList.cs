// Stand-in for NGUI's UIPopupList: keeps the chosen item the scripts or a test set.
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    [SerializeField] string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set { mSelectedItem = value; }
    }
}
