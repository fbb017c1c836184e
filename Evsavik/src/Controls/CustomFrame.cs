using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Custom frame view.
    /// </summary>
    public class CustomFrame : Frame
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomFrame()
        {
			// Only Android gets this border colour; other platforms keep the Frame default.
			if (Device.RuntimePlatform == "Android")
			{
				BorderColor = Color.FromHex("#17A8F1");
			}
        }
    }
}
