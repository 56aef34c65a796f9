// Stand-in for NGUI's UIWidget: keeps the colour, depth and size the scripts set; draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        Center
    }

    [SerializeField] Pivot mPivot;
    [SerializeField] Color mColor = Color.white;
    [SerializeField] int mDepth;
    [SerializeField] int mWidth = 100;
    [SerializeField] int mHeight = 100;

    public Pivot pivot
    {
        get { return mPivot; }
        set { mPivot = value; }
    }

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public int width
    {
        get { return mWidth; }
        set { mWidth = value; }
    }

    public int height
    {
        get { return mHeight; }
        set { mHeight = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>
    /// Empty here, while NGUI snaps the widget to whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
    }

    /// <summary>
    /// Empty here, while NGUI fits the collider to the widget's size.
    /// </summary>
    public void ResizeCollider()
    {
    }
}
