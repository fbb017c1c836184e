// Stands in for Android.Views.IWindowManager (Mono.Android).
namespace Android.Views
{
    public interface IWindowManager
    {
    }
}
