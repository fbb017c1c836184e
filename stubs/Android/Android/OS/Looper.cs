// Stands in for Android.OS.Looper (Mono.Android): the main thread's message queue. A host that calls
// Loop() (or Prepare() and then RunPending()) makes its thread the main thread; until then, work posted
// to the main thread runs at once on the caller's thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        Thread _thread;
        bool _quit;

        public static Looper MainLooper { get; } = new Looper();

        public bool IsPrepared => _thread != null;

        public bool IsCurrentThread => _thread == Thread.CurrentThread;

        /// <summary>
        /// Makes the calling thread the main thread, with a SynchronizationContext that posts here,
        /// as the main thread of an Android app has.
        /// </summary>
        public void Prepare()
        {
            _thread = Thread.CurrentThread;
            _quit = false;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
        }

        public void Post(Action action)
        {
            if (_thread == null)
            {
                action();
                return;
            }

            _queue.Add(action);
        }

        /// <summary>
        /// Runs what is queued now (and what that queues), on the calling thread.
        /// </summary>
        public void RunPending()
        {
            while (_queue.TryTake(out var action))
            {
                action();
            }
        }

        /// <summary>
        /// Runs the queue on the calling thread until Quit.
        /// </summary>
        public void Loop()
        {
            if (!IsCurrentThread)
            {
                Prepare();
            }

            while (!_quit)
            {
                if (_queue.TryTake(out var action, 100))
                {
                    action();
                }
            }
        }

        public void Quit()
        {
            _quit = true;
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                _looper._queue.Add(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }

                using (var done = new ManualResetEventSlim())
                {
                    _looper._queue.Add(() =>
                    {
                        try
                        {
                            d(state);
                        }
                        finally
                        {
                            done.Set();
                        }
                    });
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
