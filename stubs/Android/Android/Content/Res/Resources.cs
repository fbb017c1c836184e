// Stands in for Android.Content.Res.Resources (Mono.Android): a 1080 x 1920 phone screen at density 3.
namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

        public class Theme : Java.Lang.Object
        {
            public TypedArray ObtainStyledAttributes(int[] attrs)
            {
                return new TypedArray();
            }
        }
    }
}
