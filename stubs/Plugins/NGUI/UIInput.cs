// Stand-in for NGUI's UIInput: keeps the text the scripts or a test set, and shows it in its label.
using UnityEngine;

public class UIInput : MonoBehaviour
{
    [SerializeField] string mValue = "";

    public string value
    {
        get { return mValue; }
        set
        {
            mValue = value;
            // The label that shows it is the child the scripts name "Label" (UICreatRole), if it has one.
            foreach (UILabel label in gameObject.GetComponentsInChildren<UILabel>(true))
            {
                if (label.name == "Label")
                {
                    label.text = value;
                }
            }
        }
    }
}
