// Counts the HTTP requests of this process that have not answered yet (the app's calls and the browser
// stand-in's), from the events HttpClient writes, so the host can wait for them before it reads the screen.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Launcher
{
    public sealed class HttpWatch : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        static HttpWatch _instance;
        static readonly object _lock = new object();
        int _inFlight;

        public static HttpWatch Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new HttpWatch();
                        DiagnosticListener.AllListeners.Subscribe(_instance);
                    }

                    return _instance;
                }
            }
        }

        public int InFlight => Math.Max(0, Volatile.Read(ref _inFlight));

        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
            {
                listener.Subscribe(this, (name, a, b) => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
            }
        }

        public void OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.Request")
            {
                Interlocked.Increment(ref _inFlight);
            }
            else if (value.Key == "System.Net.Http.Response")
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        public void OnCompleted()
        {
        }

        public void OnError(Exception error)
        {
        }
    }
}
