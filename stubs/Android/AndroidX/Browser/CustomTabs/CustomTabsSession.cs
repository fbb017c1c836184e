// Stands in for AndroidX.Browser.CustomTabs.CustomTabsSession (AndroidX.Browser).
namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsSession : Java.Lang.Object
    {
    }
}
