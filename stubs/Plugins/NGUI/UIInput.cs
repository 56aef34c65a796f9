// Stand-in for NGUI's UIInput: keeps the text the scripts or a test set.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";

    public string value
    {
        get { return mValue; }
        set { mValue = value; }
    }
}
