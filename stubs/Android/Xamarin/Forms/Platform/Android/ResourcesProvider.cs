// Stands in for the ISystemResourcesProvider of Xamarin.Forms.Platform.Android: the device styles
// (Device.Styles.TitleStyle ...) with Android's text sizes.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The sizes are fixed numbers here, unlike Xamarin.Forms, which builds each style from the
    /// text appearances of the device's theme.
    /// </summary>
    internal sealed class ResourcesProvider : ISystemResourcesProvider
    {
        ResourceDictionary _dictionary;

        public IResourceDictionary GetSystemResources()
        {
            if (_dictionary == null)
            {
                _dictionary = new ResourceDictionary
                {
                    [Device.Styles.TitleStyleKey] = LabelStyle(24),
                    [Device.Styles.SubtitleStyleKey] = LabelStyle(16),
                    [Device.Styles.BodyStyleKey] = LabelStyle(16),
                    [Device.Styles.CaptionStyleKey] = LabelStyle(12),
                    [Device.Styles.ListItemTextStyleKey] = LabelStyle(16),
                    [Device.Styles.ListItemDetailTextStyleKey] = LabelStyle(14)
                };
            }

            return _dictionary;
        }

        static Style LabelStyle(double fontSize)
        {
            var style = new Style(typeof(Label));
            style.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = fontSize });
            return style;
        }
    }
}
