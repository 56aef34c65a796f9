// Stand-in for NGUI's UIDragScrollView: nothing scrolls without input.
using UnityEngine;

public class UIDragScrollView : MonoBehaviour
{
}
