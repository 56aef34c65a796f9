/*
 * Holds a label for draw logs; it has no behaviour of its own.
 */
using UnityEngine;

public class PopChouJiangLogs : MonoBehaviour
{
    public UILabel logs;
}
