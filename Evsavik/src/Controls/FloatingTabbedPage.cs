/*
 * A TabbedPage subclass that adds nothing to its base.
 */
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class FloatingTabbedPage : TabbedPage
    {
        public FloatingTabbedPage()
        {

        }
    }
}
