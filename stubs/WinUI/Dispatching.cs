// Stand-in for the Windows App SDK's Microsoft.UI.Dispatching: a DispatcherQueue is the UI thread's work loop
// (items run in order; delayed work and timers come back through it), with its SynchronizationContext and
// MAUI's IDispatcher over the same queue.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Maui.Dispatching;

namespace Microsoft.UI.Dispatching
{
    public delegate void DispatcherQueueHandler();

    public class DispatcherQueue
    {
        [ThreadStatic]
        static DispatcherQueue current;

        readonly Queue<DispatcherQueueHandler> items = new();
        readonly Thread thread = Thread.CurrentThread;
        bool stopped, idle;

        internal DispatcherQueue()
        {
            current = this;
            MauiDispatcher = new HostDispatcher(this);
        }

        internal HostDispatcher MauiDispatcher { get; }

        /// <summary>How many work items have run.</summary>
        internal long Processed;

        /// <summary>Runs when the queue has run dry, before the loop waits for more work.</summary>
        internal Action Idle;

        /// <summary>Sees every exception that escapes a work item; the loop goes on.</summary>
        internal Action<Exception> UnhandledException = e => Console.Error.WriteLine("[error] " + e);

        public static DispatcherQueue GetForCurrentThread() => current;

        public bool HasThreadAccess => Thread.CurrentThread == thread;

        public bool TryEnqueue(DispatcherQueueHandler callback)
        {
            lock (items)
            {
                if (stopped)
                    return false;
                items.Enqueue(callback);
                Monitor.Pulse(items);
                return true;
            }
        }

        /// <summary>Runs the work loop on this thread until Stop, or until the given task has completed.</summary>
        internal void Run(Task until = null)
        {
            until?.ContinueWith(_ => { lock (items) Monitor.Pulse(items); });
            while (until == null || !until.IsCompleted)
            {
                DispatcherQueueHandler item = null;
                lock (items)
                {
                    if (stopped)
                        return;
                    if (items.Count > 0)
                        item = items.Dequeue();
                    else if ((idle || Idle == null) && until?.IsCompleted != true)
                        Monitor.Wait(items);
                }
                if (item != null)
                {
                    idle = false;
                    Processed++;
                    Invoke(item);
                }
                else if (!idle && Idle != null)
                {
                    idle = true;
                    Invoke(() => Idle());
                }
            }
        }

        internal void Stop()
        {
            lock (items)
            {
                stopped = true;
                Monitor.Pulse(items);
            }
        }

        void Invoke(DispatcherQueueHandler item)
        {
            try
            {
                item();
            }
            catch (Exception e)
            {
                UnhandledException(e);
            }
        }
    }

    public class DispatcherQueueSynchronizationContext : SynchronizationContext
    {
        readonly DispatcherQueue queue;

        public DispatcherQueueSynchronizationContext(DispatcherQueue dispatcherQueue)
        {
            queue = dispatcherQueue;
        }

        public override void Post(SendOrPostCallback d, object state) => queue.TryEnqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (queue.HasThreadAccess)
            {
                d(state);
                return;
            }
            using var done = new ManualResetEventSlim();
            queue.TryEnqueue(() =>
            {
                try { d(state); }
                finally { done.Set(); }
            });
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => new DispatcherQueueSynchronizationContext(queue);
    }

    /// <summary>MAUI's dispatchers: a thread that has a DispatcherQueue has a dispatcher, other threads none.</summary>
    sealed class HostDispatcherProvider : IDispatcherProvider
    {
        public IDispatcher GetForCurrentThread() => DispatcherQueue.GetForCurrentThread()?.MauiDispatcher;
    }

    /// <summary>MAUI's dispatcher for one UI thread: work goes to its DispatcherQueue.</summary>
    sealed class HostDispatcher : IDispatcher
    {
        readonly DispatcherQueue queue;

        public HostDispatcher(DispatcherQueue queue)
        {
            this.queue = queue;
        }

        public bool IsDispatchRequired => !queue.HasThreadAccess;

        public bool Dispatch(Action action) => queue.TryEnqueue(() => action());

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => queue.TryEnqueue(() => action()));
            return true;
        }

        public IDispatcherTimer CreateTimer() => new HostTimer(queue);
    }

    /// <summary>Ticks on the UI thread; a tick that is still waiting in the queue is not queued twice.</summary>
    sealed class HostTimer : IDispatcherTimer
    {
        readonly DispatcherQueue queue;
        Timer timer;
        int pending;

        public HostTimer(DispatcherQueue queue)
        {
            this.queue = queue;
        }

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            pending = 0;
            var period = Interval > TimeSpan.Zero ? Interval : TimeSpan.FromMilliseconds(1);
            Timer t = null;
            t = timer = new Timer(_ =>
            {
                if (Interlocked.Exchange(ref pending, 1) == 0)
                    queue.TryEnqueue(() => Fire(t));
            }, null, period, IsRepeating ? period : Timeout.InfiniteTimeSpan);
        }

        void Fire(Timer t)
        {
            pending = 0;
            if (!IsRunning || t != timer)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }

        public void Stop()
        {
            IsRunning = false;
            timer?.Dispose();
            timer = null;
        }
    }
}
