// Stands in for Android.Net.SSLSessionCache (Mono.Android).
namespace Android.Net
{
    public class SSLSessionCache : Java.Lang.Object
    {
    }
}
