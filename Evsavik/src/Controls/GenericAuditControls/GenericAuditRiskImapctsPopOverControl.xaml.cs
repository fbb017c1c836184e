/*
 * Overlay view that dims the screen and lets the user toggle risk impact items: each tap flips the
 * item's IsSelected flag and adds or removes its name in ImpactSelectedList on
 * ApplicationContext's shared view model, and Done hides the overlay.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evsavik.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls.GenericAuditControls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericAuditRiskImapctsPopOverControl : ContentView
    {
        public GenericAuditRiskImapctsPopOverControl()
        {
            InitializeComponent();
            // Black at 40% alpha, so the page beneath stays visible but dimmed.
            BackgroundColor = new Color(0, 0, 0, 0.4);

            // Sized from the screen height plus 10, so the backdrop reaches past the screen's
            // bottom edge.
            HeightRequest = (ApplicationContext.ScreenHeight + 10);
        }

        private void DoneBtnClicked(object sender, EventArgs e)
        {
            // Hiding the control leaves it in place, so item flags and the shared list stay as
            // they are when it is shown again.
            IsVisible = false;
        }

        private void SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {

        }

        void OnKloeSelected(object sender, EventArgs e)
        {
            StackLayout obj = (StackLayout)sender;
            var elementType = obj.BindingContext as Models.RiskImpactsModel;

            // The flag and the list change together, so a name sits in the list while its item is
            // selected.
            if (elementType.IsSelected == false)
            {
                elementType.IsSelected = true;
                ApplicationContext.GenericAuditViewModelViewModel.ImpactSelectedList.Add(elementType.Name);
            }
            else
            {
                elementType.IsSelected = false;
                ApplicationContext.GenericAuditViewModelViewModel.ImpactSelectedList.Remove(elementType.Name);
            }

            ApplicationContext.GenericAuditViewModelViewModel.SelectedTimeLineFilterList.Distinct();
        }
    }
}
