/*
 * Writes standardDepth plus depth into the render queue of the shared material of this object's
 * renderer and of every descendant's, once on the first Update when isOnce is set.
 * SetAbsoluteDepth zeroes depth so the queue becomes exactly the given value.
 */
using UnityEngine;

/// <summary>
/// 修改粒子的层级(只有与UI共用层的时候才用)
/// </summary>
public class ParticleSystemDepth : MonoBehaviour {

	int absoluteDepth = 3001;
	int standardDepth = 3000 ;
	public int depth = 1; //向上，下调节
    public bool isOnce = true;
    public void SetAbsoluteDepth(int renderQueue)
    {
        depth = 0;
        standardDepth = renderQueue;
    }
    void Update()
    {
        SetRenderQueue(transform);

        if (isOnce) enabled = false;
    }

	void SetRenderQueue(Transform mParent)
	{
        UnityEngine.Renderer temp = mParent.renderer;
        if (temp != null && temp.sharedMaterial!= null)
        {
            absoluteDepth = standardDepth + depth;
            temp.sharedMaterial.renderQueue = absoluteDepth;
        }

		foreach(Transform child in mParent)
		{
			SetRenderQueue(child);
		}
	}
}
