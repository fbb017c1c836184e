/*
 * A Xamarin.Forms ViewCell subclass that adds only a constant property name.
 */
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomViewCell : ViewCell
    {
        /// <summary>
        /// A plain string constant, not a registered BindableProperty.
        /// </summary>
        public const string IsSelectedProperty = "IsSelected";

        public CustomViewCell()
        {
        }
    }
}
