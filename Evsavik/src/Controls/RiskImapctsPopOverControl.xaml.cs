/*
 * Shows a dimmed overlay where tapping an impact toggles it, keeping each model's IsSelected flag
 * and the shared view model's ImpactSelectedList of names in step; the Done button hides the
 * overlay.
 */
using Evsavik.Helpers;
using Evsavik.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class RiskImapctsPopOverControl : ContentView
    {
        public RiskImapctsPopOverControl()
        {
            InitializeComponent();
            // Black at 40% alpha dims the page underneath while the overlay is shown.
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.40);
            // Requests the stored screen height plus 10 so the overlay covers the whole screen.
            HeightRequest = (ApplicationContext.ScreenHeight + 10);
        }

        private void DoneBtnClicked(object sender, EventArgs e)
        {
            IsVisible = false;
        }

        private void SelectedIndexChanged(object sender, SelectedItemChangedEventArgs e)
        {

        }

        private void OnKloeSelected(object sender, EventArgs e)
        {
            // Expects the tapped StackLayout to be bound to a RiskImpactsModel.
            var selectedRiskImpacts = ((StackLayout)sender).BindingContext as RiskImpactsModel;

            // Each tap flips the flag: selecting adds the name and deselecting removes one
            // matching name, so the list follows IsSelected.
            if (!selectedRiskImpacts.IsSelected)
            {
                selectedRiskImpacts.IsSelected = true;
                ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Add(selectedRiskImpacts.Name);
            }
            else
            {
                selectedRiskImpacts.IsSelected = false;
                ApplicationContext.QuestionDetailWithSectionsViewModel.ImpactSelectedList.Remove(selectedRiskImpacts.Name);
            }

           var tempFilterList =  ApplicationContext.QuestionDetailWithSectionsViewModel.SelectedTimeLineFilterList.Distinct();
        }
    }
}
