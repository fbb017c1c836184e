// Stands in for Android.Content.Res.TypedArray (Mono.Android).
namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        public void Recycle()
        {
        }
    }
}
