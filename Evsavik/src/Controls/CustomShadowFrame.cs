using Xamarin.Forms;

namespace Evsavik.Controls
{
    /// <summary>
    /// Custom shadow frame.
    /// </summary>
    public class CustomShadowFrame:Frame
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomShadowFrame()
        {
        }
    }
}
