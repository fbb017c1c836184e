/*
 * Extension methods that raise an event handler only when it has subscribers. Invoke wraps a bare
 * value in EventArgs<T>, and TryInvoke returns whether any handler ran.
 */
using System;

namespace Evsavik.Helpers
{
    public static class EventExtensions
    {
        public static void Invoke<T>(this EventHandler<EventArgs<T>> handler, object sender, T value)
        {
            handler?.Invoke(sender, new EventArgs<T>(value));
        }

        public static bool TryInvoke<T>(this EventHandler<T> handler, object sender, T args) where T : EventArgs
        {
            if (handler == null)
                return false;

            handler(sender, args);
            return true;
        }
    }
}
