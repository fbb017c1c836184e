// Stands in for Android.App.Result (Mono.Android): the result code of an activity started for a result.
namespace Android.App
{
    public enum Result
    {
        Canceled = 0,
        FirstUser = 1,
        Ok = -1
    }
}
