/*
 * Holds an empty constructor and an empty static InitMessage hook.
 */
using UnityEngine;
public class MessageMgr
{
    public MessageMgr()
    {
    }

    #region public function
    public static void InitMessage()
    {
    }
    #endregion
}
