// Stand-in for the NuGet package Xamarin.FFImageLoading.Forms (not served here): only the members this app calls.
namespace FFImageLoading.Forms
{
    using Xamarin.Forms;

    /// <summary>
    /// An image view; Source is the image to show.
    /// </summary>
    public class CachedImage : Image
    {
        public static readonly BindableProperty DownsampleToViewSizeProperty =
            BindableProperty.Create(nameof(DownsampleToViewSize), typeof(bool), typeof(CachedImage), false);

        /// <summary>
        /// Whether the image is decoded at the size of the view rather than its own.
        /// </summary>
        public bool DownsampleToViewSize
        {
            get { return (bool)GetValue(DownsampleToViewSizeProperty); }
            set { SetValue(DownsampleToViewSizeProperty, value); }
        }
    }
}
