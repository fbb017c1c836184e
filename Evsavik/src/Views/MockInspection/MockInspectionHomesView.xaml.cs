/*
 * A page that binds a list of homes to a view model and opens the inspection list of a tapped
 * home, logging any exception instead of throwing.
 */
using Evsavik.Helpers;
using Evsavik.ViewModel.MockInspection;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    public partial class MockInspectionHomesView : ContentPage
    {
        private HomesViewModel _homesViewModel;
        public MockInspectionHomesView()
        {
            try
            {
                InitializeComponent();
                // If InitializeComponent throws, this line is skipped, so the page is left without
                // a view model or binding context.
                _homesViewModel = new HomesViewModel(Navigation);
                BindingContext = _homesViewModel;

            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private async void OnHomeSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                var item = ((ListView)sender).SelectedItem as Dtos.HomeListItem;
                // Clearing SelectedItem below raises this handler again with no item, which the
                // null check ignores. Clearing it also lets the same home be tapped again.
                if (item != null)
                {
                    await Helper.NavigateToAsync(new MockInspectionsListView(item.Id), this.Navigation);
                }
                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
