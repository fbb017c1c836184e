// Stands in for Android.Text.ISpanned (Mono.Android): styled text.
namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }
}
