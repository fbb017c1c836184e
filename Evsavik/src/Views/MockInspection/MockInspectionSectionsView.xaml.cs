/*
 * Code-behind for a page that builds its view model from the given AuditV2 and binds to it. It
 * lets the user show or hide a sections panel and, when a section is picked from a list, hands
 * that section's name and id to the view model and calls LoadAuditKloeStatusOverview with the id.
 */
using System;
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.Models.Audit;
using Evsavik.ViewModel.MockInspection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.MockInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MockInspectionSectionsView : ContentPage
    {
        private MockInspectionSectionsViewModel _mockInspectionSectionsViewModel;

        public MockInspectionSectionsView(AuditV2 auditV2)
        {
            // Any failure while loading the XAML or building the view model is logged and not
            // rethrown, so the page is still created.
            try
            {
                InitializeComponent();
                _mockInspectionSectionsViewModel = new MockInspectionSectionsViewModel(auditV2);
                BindingContext = _mockInspectionSectionsViewModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }

        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
        }

        private void OnFeedbackClicked(object sender, EventArgs e)
        {
        }


        private void OpenSections(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(OpenSections));
                if (SectionsFrame.IsVisible)
                {
                    SectionsFrame.IsVisible = false;
                }
                else
                {
                    SectionsFrame.IsVisible = true;
                }
                // The arrow follows the new visibility: a shown panel gets "newdownarrow.png", a
                // hidden one gets "next.png".
                SectionsImage.Source = SectionsFrame.IsVisible ? "newdownarrow.png" : "next.png";

                LoggingManager.Exit(nameof(OpenSections));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void OnSectionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Stops without touching the view model when the selection is cleared or is not an
                // AuditSectionModel.
                if (!(((ListView)sender).SelectedItem is AuditSectionModel selectedSectionDetails)) return;
                _mockInspectionSectionsViewModel.BusyCounter=1;
                // Name and id are stored before the load call, which gets the same id.
                _mockInspectionSectionsViewModel.SectionName = selectedSectionDetails.SectionName;
                _mockInspectionSectionsViewModel.SectionId = selectedSectionDetails.Id;
                _mockInspectionSectionsViewModel.LoadAuditKloeStatusOverview(selectedSectionDetails.Id);
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
