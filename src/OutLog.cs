/*
 * Writes its arguments to the Unity log, joined by single spaces.
 */
using UnityEngine;

public static class OutLog
{
    public static void Log(params object[] args)
    {
        Debug.Log(string.Join(" ", args));
    }
}
