// Stand-in for NGUI's UITable: lays its active children out in rows of `columns` (0: one row), each sized by its widget.
using UnityEngine;

public class UITable : MonoBehaviour
{
    public int columns;

    void Start()
    {
        Reposition();
    }

    public void Reposition()
    {
        float x = 0f, y = 0f, rowHeight = 0f;
        int col = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            UIWidget w = child.GetComponent<UIWidget>();
            child.localPosition = new Vector3(x, -y, child.localPosition.z);
            x += w != null ? w.width : 0f;
            rowHeight = Mathf.Max(rowHeight, w != null ? w.height : 0f);
            if (columns > 0 && ++col == columns)
            {
                col = 0;
                x = 0f;
                y += rowHeight;
                rowHeight = 0f;
            }
        }
    }
}
