using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Queues calls from the socket's thread; Update runs them on the main thread, in order.
/// </summary>
public class MainThread : MonoBehaviour
{
    private static Queue<Action> calls = new Queue<Action>();

    public static void Call(Action<object> action, object parameter)
    {
        Call(() => action(parameter));
    }

    public static void Call(Action action)
    {
        lock (calls)
        {
            calls.Enqueue(action);
        }
    }

    void Update()
    {
        while (true)
        {
            Action action;
            lock (calls)
            {
                if (calls.Count == 0)
                    return;
                action = calls.Dequeue();
            }
            action();
        }
    }
}
