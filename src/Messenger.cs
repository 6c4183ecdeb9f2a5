/*
 * Keeps one multicast delegate per message name: AddListener combines a handler into it,
 * RemoveListener takes it out, and Broadcast invokes it only when its delegate type matches the
 * call's argument types. Removal matches by method and target, so LevelSys can pass OnEnemyDeath
 * anew in OnDestroy and still remove what Awake added.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The event bus: Broadcast calls the listeners added under the message's name with its arguments.
/// </summary>
public static class Messenger {
    private static readonly Dictionary<string, Delegate> m_listeners = new Dictionary<string, Delegate>();

    public static void AddListener(string name, Action handler) { Add(name, handler); }
    public static void AddListener<T>(string name, Action<T> handler) { Add(name, handler); }
    public static void AddListener<T, U>(string name, Action<T, U> handler) { Add(name, handler); }
    public static void AddListener<T, U, V>(string name, Action<T, U, V> handler) { Add(name, handler); }

    public static void RemoveListener(string name, Action handler) { Remove(name, handler); }
    public static void RemoveListener<T>(string name, Action<T> handler) { Remove(name, handler); }
    public static void RemoveListener<T, U>(string name, Action<T, U> handler) { Remove(name, handler); }
    public static void RemoveListener<T, U, V>(string name, Action<T, U, V> handler) { Remove(name, handler); }

    public static void Broadcast(string name) { Get<Action>(name)?.Invoke(); }
    public static void Broadcast<T>(string name, T arg1) { Get<Action<T>>(name)?.Invoke(arg1); }
    public static void Broadcast<T, U>(string name, T arg1, U arg2) { Get<Action<T, U>>(name)?.Invoke(arg1, arg2); }
    /// <summary>
    /// A type mismatch is silent: LevelSys broadcasts MSG_LEVEL_TRIGGER_DONE with 0, 0, 1, which
    /// looks for Action&lt;int, int, int&gt;, so a listener taking other types under that name is
    /// never called.
    /// </summary>
    public static void Broadcast<T, U, V>(string name, T arg1, U arg2, V arg3) { Get<Action<T, U, V>>(name)?.Invoke(arg1, arg2, arg3); }

    private static void Add(string name, Delegate handler) {
        Delegate listeners;
        m_listeners.TryGetValue(name, out listeners);
        // Combine with a null list returns the handler alone; a listener of another delegate type
        // under the same name makes it throw.
        m_listeners[name] = Delegate.Combine(listeners, handler);
    }

    private static void Remove(string name, Delegate handler) {
        Delegate listeners;
        if (m_listeners.TryGetValue(name, out listeners)) {
            // Removing the last handler stores null, which Broadcast then skips.
            m_listeners[name] = Delegate.Remove(listeners, handler);
        }
    }

    private static T Get<T>(string name) where T : Delegate {
        Delegate listeners;
        m_listeners.TryGetValue(name, out listeners);
        return listeners as T;
    }
}
