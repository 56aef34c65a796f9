// Stand-in for NGUI's UILabel: keeps the text the scripts set; draws nothing.
using UnityEngine;

public class UILabel : UIWidget
{
    [SerializeField] string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value; }
    }
}
