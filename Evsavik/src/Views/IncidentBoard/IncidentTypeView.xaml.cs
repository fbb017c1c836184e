/*
 * Runs the incident-type page. The constructor builds an IncidentTypeViewModel, binds it, and
 * shows emailAlertLabel only when the selected pressure source type has Id 3 or 4. The same Id
 * test runs once in the constructor for the initial selection and again each time the picker
 * selection changes, so the label follows the current choice. Exceptions are logged, not thrown.
 */
using System;

using Evsavik.Models.IncidentBoard;
using Evsavik.ViewModel.IncidentBoard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.IncidentBoard
{
    public partial class IncidentTypeView : ContentPage
    {
        public IncidentTypeView(ValvodexIncidentAccidentModel valvodexIncidentAccidentModel)
        {
            try
            {
                Helpers.LoggingManager.Enter($"IncidentTypeView-Constructor",
               nameof(IncidentTypeView));

                NavigationPage.SetBackButtonTitle(this, "Back");
                InitializeComponent();
                var viewModel = new IncidentTypeViewModel(Navigation, valvodexIncidentAccidentModel);
                BindingContext = viewModel;
                
                // For example, Id 3 or 4 shows the label, and Id 1 or 5 hides it.
                // Picker_SelectedIndexChanged applies the same rule.
                if (viewModel.SelectedPressureSourceType.Id==3 || viewModel.SelectedPressureSourceType.Id == 4)
                {
                    emailAlertLabel.IsVisible = true;
                }
                else
                {
                    emailAlertLabel.IsVisible = false;
                }
                Helpers.LoggingManager.Exit($"IncidentTypeView-Constructor",
                    nameof(IncidentTypeView));


            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void Picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The as-cast gives null when the selection is cleared or the item is not a
                // PressureSourceModel; in that case the label keeps its current visibility.
                PressureSourceModel selectItem = GradesPicker.SelectedItem as PressureSourceModel;
                if (selectItem != null)
                {
                    if (selectItem.Id == 3 || selectItem.Id == 4)
                    {
                        emailAlertLabel.IsVisible = true;
                    }
                    else
                    {
                        emailAlertLabel.IsVisible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

    }
}
