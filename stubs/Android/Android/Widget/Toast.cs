// Stands in for Android.Widget.Toast (Mono.Android): a shown toast is announced by Shown, so the host can
// print it.
using System;
using Android.Content;

namespace Android.Widget
{
    public class Toast : Java.Lang.Object
    {
        Toast(string text, ToastLength duration)
        {
            Text = text;
            Duration = duration;
        }

        public static event Action<Toast> Shown;

        public string Text { get; }

        public ToastLength Duration { get; }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(text, duration);
        }

        public void Show()
        {
            Shown?.Invoke(this);
        }
    }

    public enum ToastLength
    {
        Short = 0,
        Long = 1
    }
}
