// Stands in for AndroidX.Browser.CustomTabs.CustomTabsIntent (AndroidX.Browser): a VIEW intent for the
// browser, with the look of the tab.
using Android.Content;

namespace AndroidX.Browser.CustomTabs
{
    public class CustomTabsIntent : Java.Lang.Object
    {
        CustomTabsIntent(Intent intent)
        {
            Intent = intent;
        }

        public Intent Intent { get; }

        public int ToolbarColor { get; private set; }

        public bool ShowTitle { get; private set; }

        public bool UrlBarHiding { get; private set; }

        public class Builder : Java.Lang.Object
        {
            readonly CustomTabsIntent _intent = new CustomTabsIntent(new Intent(Intent.ActionView));

            /// <summary>
            /// The session is ignored; AndroidX stores it in the intent so the tab uses that
            /// connection.
            /// </summary>
            public Builder(CustomTabsSession session)
            {
            }

            public Builder SetToolbarColor(int color)
            {
                _intent.ToolbarColor = color;
                return this;
            }

            public Builder SetShowTitle(bool showTitle)
            {
                _intent.ShowTitle = showTitle;
                return this;
            }

            public Builder EnableUrlBarHiding()
            {
                _intent.UrlBarHiding = true;
                return this;
            }

            public CustomTabsIntent Build()
            {
                return _intent;
            }
        }
    }
}
