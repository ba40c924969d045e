using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

/// <summary>
/// 消息分发：按消息名登记的事件表
/// </summary>
public static class Messenger
{
    /// <summary>
    /// Registered listeners by message name.
    /// </summary>
    public static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    /// <summary>
    /// 清空所有登记的消息 (MessengerHelper calls it when it is disabled).
    /// </summary>
    public static void Cleanup()
    {
        eventTable.Clear();
    }
}
