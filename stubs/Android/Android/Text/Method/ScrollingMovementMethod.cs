// Stands in for Android.Text.Method.ScrollingMovementMethod (Mono.Android).
namespace Android.Text.Method
{
    /// <summary>
    /// Scrolls nothing here; on Android this method scrolls the text view's content.
    /// </summary>
    public class ScrollingMovementMethod : Java.Lang.Object, IMovementMethod
    {
        public static IMovementMethod Instance { get; } = new ScrollingMovementMethod();
    }
}
