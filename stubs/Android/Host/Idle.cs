// The host of the Android stand-in: runs the UI queue until the app is idle, letting real delays (Task.Delay), worker threads and requests in flight finish.
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using StandIn;

namespace ZalvoTra.Host;

/// <summary>
/// Idle = the UI queue is empty, no thread-pool work is queued or running, and no one-shot timer (an awaited Task.Delay,
/// an HttpClient timeout of a request in flight) is due within Horizon. Periodic timers and the networking stack's own
/// housekeeping (HttpClient's connection pool cleaning, re-armed while idle connections live) don't count.
/// </summary>
static class Idle
{
    const int Grace = 150, Poll = 50;
    static readonly TimeSpan Horizon = TimeSpan.FromSeconds(120), Limit = TimeSpan.FromSeconds(300);

    public static void Settle()
    {
        var sw = Stopwatch.StartNew();
        while (true)
        {
            Platform.RunUntilIdle();
            int wait = Busy();
            if (wait < 0)
            {
                if (Platform.RunUntilIdle(Grace) == 0 && Busy() < 0) return;
                continue;
            }
            if (sw.Elapsed > Limit) { Program.Note($"(still busy after {Limit.TotalSeconds:0} s; going on)"); return; }
            Platform.RunUntilIdle(Math.Min(wait, Poll));
        }
    }

    /// <summary>-1 when nothing runs in the background; else how long to wait before looking again (ms).</summary>
    static int Busy()
    {
        ThreadPool.GetMaxThreads(out int max, out _);
        ThreadPool.GetAvailableThreads(out int available, out _);
        if (ThreadPool.PendingWorkItemCount > 0 || max - available > 0) return 10;
        long due = NextOneShotTimer();
        return due < 0 ? -1 : (int)Math.Clamp(due, 10, Poll);
    }

    // The runtime's timer queues (System.Threading.TimerQueue), read by reflection: there is no public list of timers.
    static readonly Type queueType = typeof(Timer).Assembly.GetType("System.Threading.TimerQueue");
    static readonly Type timerType = typeof(Timer).Assembly.GetType("System.Threading.TimerQueueTimer");
    const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
    static readonly PropertyInfo instances = queueType?.GetProperty("Instances", Any), tick = queueType?.GetProperty("TickCount64", Any), sharedLock = queueType?.GetProperty("SharedLock", Any);
    static readonly FieldInfo shortTimers = queueType?.GetField("_shortTimers", Any), longTimers = queueType?.GetField("_longTimers", Any),
        next = timerType?.GetField("_next", Any), start = timerType?.GetField("_startTicks", Any), dueTime = timerType?.GetField("_dueTime", Any),
        period = timerType?.GetField("_period", Any), canceled = timerType?.GetField("_canceled", Any), callback = timerType?.GetField("_timerCallback", Any);
    static readonly bool readable = new object[] { instances, tick, sharedLock, shortTimers, longTimers, next, start, dueTime, period, canceled, callback }.All(x => x != null);
    static Stopwatch fallback;

    /// <summary>Milliseconds until the nearest one-shot timer within Horizon fires; -1 when none.</summary>
    static long NextOneShotTimer()
    {
        if (!readable)
        {
            // Without the queues' details: wait on any active timer, at most a few seconds per settle.
            if (Timer.ActiveCount == 0 || (fallback ??= Stopwatch.StartNew()).ElapsedMilliseconds > 6000) { fallback = null; return -1; }
            return Poll;
        }
        long best = -1, now = (long)tick.GetValue(null);
        foreach (var q in (Array)instances.GetValue(null))
        {
            if (q == null) continue;
            lock ((Lock)sharedLock.GetValue(q))
                foreach (var head in new[] { shortTimers.GetValue(q), longTimers.GetValue(q) })
                    for (object t = head; t != null; t = next.GetValue(t))
                    {
                        if ((bool)canceled.GetValue(t) || (uint)period.GetValue(t) is not (uint.MaxValue or 0) || (uint)dueTime.GetValue(t) == uint.MaxValue) continue;
                        if (((Delegate)callback.GetValue(t))?.Method.DeclaringType?.FullName?.StartsWith("System.Net.") == true) continue;
                        long left = Math.Max(0, (long)start.GetValue(t) + (uint)dueTime.GetValue(t) - now);
                        if (left <= Horizon.TotalMilliseconds && (best < 0 || left < best)) best = left;
                    }
        }
        return best;
    }
}
