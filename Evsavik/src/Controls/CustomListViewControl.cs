/*
 * A ListView subclass with an empty constructor; it behaves exactly like ListView.
 */
using Xamarin.Forms;

namespace Evsavik.Controls
{
    public class CustomListViewControl : ListView
    {
        public CustomListViewControl()
        {
        }
    }
}
