/*
 * Empty MonoBehaviour with no fields or behaviour; it only marks the GameObject it is on.
 */
using UnityEngine;

public class ActivityPanel : MonoBehaviour
{
}
