// Stands in for AndroidX.AppCompat.App.AppCompatActivity (AndroidX.AppCompat).
namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
    }
}
