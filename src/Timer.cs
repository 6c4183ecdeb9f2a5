/*
 * Runs repeating callbacks from a scene singleton. Add queues an entry and returns it as the
 * handle for Remove. Update fires each due entry at most once per frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Calls a callback count times, once every delay seconds; ticked every frame.</summary>
public class Timer : MonoBehaviour
{
    public static Timer Instance;

    class Entry
    {
        public float time, delay;
        public int count;
        public Action callback;
    }

    readonly List<Entry> entries = new List<Entry>();

    void Awake()
    {
        Instance = this;
    }

    public object Add(float delay, int count, Action callback)
    {
        Entry e = new Entry { time = Time.time + delay, delay = delay, count = count, callback = callback };
        entries.Add(e);
        return e;
    }

    public void Remove(object timer)
    {
        entries.Remove(timer as Entry);
    }

    void Update()
    {
        // Iterates over a copy, so callbacks can add or remove entries; the Contains check skips
        // entries removed during this pass.
        foreach (Entry e in entries.ToArray())
        {
            if (e.time > Time.time || !entries.Contains(e)) continue;
            // Steps from the scheduled time, so delay 2 with count 3 added at time 10 fires at 12,
            // 14 and 16. A count of 0 or less never reaches 0 and repeats until Remove.
            e.time += e.delay;
            if (--e.count == 0) entries.Remove(e);
            e.callback();
        }
    }
}
