// Stand-in for NGUI's UIDrawCall: nothing is drawn, so there are no draw calls to release.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public static void ReleaseInactive()
    {
    }
}
