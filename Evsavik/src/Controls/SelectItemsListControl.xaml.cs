/*
 * Defines a XAML-compiled page whose layout comes from InitializeComponent, with an item-tap
 * handler that runs no code.
 */
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectItemsListControl : ContentPage
    {
        public SelectItemsListControl()
        {
            InitializeComponent();
        }
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
        }
    }
}
