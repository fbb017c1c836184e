// Stands in for Google.Android.Material.Tabs.TabLayout (Material components).
using Android.Content;
using Android.Views;

namespace Google.Android.Material.Tabs
{
    /// <summary>
    /// Keeps only the mode; no tabs can be added here.
    /// </summary>
    public class TabLayout : ViewGroup
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;

        public TabLayout(Context context) : base(context)
        {
        }

        public int TabMode { get; set; } = ModeFixed;
    }
}
