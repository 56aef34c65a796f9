// Stand-in for NGUI's UIGrid: lays its active children out in cells, in child order.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical
    }

    public Arrangement arrangement;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine;
    public bool repositionNow;

    void Start()
    {
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeSelf)
                continue;
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int place = maxPerLine > 0 ? i % maxPerLine : i;
            float x = arrangement == Arrangement.Horizontal ? place : line;
            float y = arrangement == Arrangement.Horizontal ? line : place;
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            i++;
        }
    }
}
