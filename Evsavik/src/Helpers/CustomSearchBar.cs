/*
 * Subclasses the Xamarin.Forms SearchBar with no added behavior.
 */
using Xamarin.Forms;

namespace Evsavik.Helpers
{
    public class CustomSearchBar : SearchBar
    {
        public CustomSearchBar()
        {
        }
    }
}
