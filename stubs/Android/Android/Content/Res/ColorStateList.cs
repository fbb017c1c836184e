// Stands in for Android.Content.Res.ColorStateList (Mono.Android).
namespace Android.Content.Res
{
    /// <summary>
    /// One colour only, without Android's per-state colours.
    /// </summary>
    public class ColorStateList : Java.Lang.Object
    {
        public ColorStateList(int defaultColor)
        {
            DefaultColor = defaultColor;
        }

        public int DefaultColor { get; }

        public static ColorStateList ValueOf(int color)
        {
            return new ColorStateList(color);
        }
    }
}
