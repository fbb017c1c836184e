/*
 * Maps the reviewer picker's selected text to a reviewer id on whichever incident view model a
 * caller has assigned. Both fields start null and must be set from outside before the handler can
 * store anything.
 */
using Evsavik.Dtos;
using Evsavik.Helpers;
using Evsavik.ViewModel.Accident;
using System;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Controls
{
    public partial class WorkFlowControl : ContentView
    {
        public AddNewIncidentViewModel AddNewIncidentViewModel;

        public EditIncidentReportViewModel EditIncidentDashboardViewModel;

        public WorkFlowControl()
        {
            InitializeComponent();
        }

        private void ReviewerPicker_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                var selectedItem = ReviewerPicker?.SelectedItem;
                if (selectedItem != null)
                {
                    // When both view models are set, only the edit view model is updated.
                    if (EditIncidentDashboardViewModel != null)
                    {
                        var reviewer = EditIncidentDashboardViewModel.ReviewersList.FirstOrDefault(x =>
                            x.FullName == selectedItem.ToString());

                        // The first reviewer whose FullName equals the selection's text supplies
                        // the id. With no match, -1 is stored.
                        EditIncidentDashboardViewModel.Reviewer = reviewer?.Id ?? -1;
                    }
                    else if (AddNewIncidentViewModel != null)
                    {
                        var reviewer = AddNewIncidentViewModel.ReviewersList?.FirstOrDefault(x =>
                            x.FullName == selectedItem.ToString());

                        AddNewIncidentViewModel.Reviewer = reviewer?.Id ?? -1;
                    }
                }
            }
            catch (Exception dt)
            {
                // Any exception is logged and swallowed, so a failed lookup leaves Reviewer as it
                // was.
                LoggingManager.Error(dt);
            }
        }
    }
}
