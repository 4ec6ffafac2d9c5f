using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs callbacks handed in from other threads (web request replies) on the main thread, in the
/// order they came, during Update.
/// </summary>
public class MainThread : MonoBehaviour
{
    public delegate void Function(object obj);

    private static readonly Queue<Action> calls = new Queue<Action>();

    public void Init()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static void Call(Function function, object obj)
    {
        lock (calls)
            calls.Enqueue(() => function(obj));
    }

    private void Update()
    {
        while (true)
        {
            Action call;
            lock (calls)
            {
                if (calls.Count == 0) return;
                call = calls.Dequeue();
            }
            call();
        }
    }
}
