/*
 * Lets Android code cancel a browser sign-in that is still waiting for its redirect.
 */
namespace Evsavik.Droid.Interfaces
{
    public interface IAndroidBrowser
    {
        void FinaliseTaskCompletionSource();
    }
}
