/*
 * Routes EMessage IDs to handler delegates of zero to three parameters held in one static table.
 * All AddMessage and RemoveMessage overloads funnel into Add and Remove, which skip duplicates and
 * drop an ID once its list empties. PostMessage calls each handler for an ID through reflection
 * with the given arguments; posting and adding first purge null entries.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class MessageCenter
{
    public delegate void MessageDelegate();
    public delegate void MessageDelegate<T1>(T1 param1);
    public delegate void MessageDelegate<T1, T2>(T1 param1, T2 param2);
    public delegate void MessageDelegate<T1, T2, T3>(T1 param1, T2 param2, T3 param3);

    static Dictionary<EMessage, List<System.Delegate>> delegateList = new Dictionary<EMessage, List<System.Delegate>>();

    /// <summary>
    /// 发送消息
    /// </summary>
    /// <param name="msg">消息ID</param>
    public static void PostMessage(EMessage msg, params object[] args)
    {
        ClearEmpty();
        if (delegateList.ContainsKey(msg))
        {
            // Iterates over a copy, so a handler that adds or removes handlers during the call
            // does not break the loop; such changes take effect from the next post.
            foreach (System.Delegate messageDelegate in delegateList[msg].ToArray())
            {
                if (messageDelegate != null)
                {
                    try
                    {
                        // DynamicInvoke needs args to match the delegate's parameter count and
                        // types; a post with no extra arguments passes an empty array, which fits
                        // a parameterless MessageDelegate.
                        messageDelegate.DynamicInvoke(args);
                    }
                    catch
                    {
                        // Any exception from the call, including one thrown inside the handler,
                        // lands here, so one failing handler does not stop the rest.
                        Debug.LogError("发送消息错误，参数不匹配！" + msg.ToString());
                    }
                }
            }
        }
    }
    /// <summary>
    /// 添加消息处理
    /// </summary>
    /// <param name="msg">消息ID</param>
    public static void AddMessage(EMessage msg, MessageDelegate del)
    {
        Add(msg, del);
    }

    public static void AddMessage<T1>(EMessage msg, MessageDelegate<T1> del)
    {
        Add(msg, del);
    }
    public static void AddMessage<T1, T2>(EMessage msg, MessageDelegate<T1, T2> del)
    {
        Add(msg, del);
    }
    public static void AddMessage<T1, T2, T3>(EMessage msg, MessageDelegate<T1, T2, T3> del)
    {
        Add(msg, del);
    }


    static void Add(EMessage msg, System.Delegate messageDelegate)
    {
        ClearEmpty();

        if (messageDelegate == null)
            return;
        if (!delegateList.ContainsKey(msg))
        {
            delegateList.Add(msg, new List<System.Delegate>());
        }
        if (!delegateList[msg].Contains(messageDelegate))
        {
            delegateList[msg].Add(messageDelegate);
        }
    }


    /// <summary>
    /// 删除消息处理
    /// </summary>
    /// <param name="msg">消息ID</param>
    public static void RemoveMessage(EMessage msg, MessageDelegate del)
    {
        Remove(msg, del);
    }


    public static void RemoveMessage<T1>(EMessage msg, MessageDelegate<T1> del)
    {
        Remove(msg, del);
    }
    public static void RemoveMessage<T1, T2>(EMessage msg, MessageDelegate<T1, T2> del)
    {
        Remove(msg, del);
    }
    public static void RemoveMessage<T1, T2, T3>(EMessage msg, MessageDelegate<T1, T2, T3> del)
    {
        Remove(msg, del);
    }

    static void Remove(EMessage msg, System.Delegate del)
    {
        if (delegateList.ContainsKey(msg))
        {
            delegateList[msg].Remove(del);

            if (delegateList[msg].Count == 0)
            {
                delegateList.Remove(msg);
            }
        }
    }

    static void ClearEmpty()
    {
        foreach (var item in delegateList)
        {
            foreach (var delegateOne in item.Value)
            {
                if (delegateOne == null)
                {
                    // Removing from the list being enumerated would invalidate the enumerator, so
                    // after one removal the scan restarts from the top and this pass returns at
                    // once.
                    item.Value.Remove(null);
                    ClearEmpty();
                    return;
                }
            }
        }
    }
}
