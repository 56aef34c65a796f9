// Stand-in for NGUI's UIButtonColor: the base of UIButton; tints nothing.
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
}
