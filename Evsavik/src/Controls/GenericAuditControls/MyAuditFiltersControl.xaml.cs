/*
 * Handles taps on filter rows in an overlay bound to an AuditsAndActionsViewModel, keeping each
 * item's IsChecked flag and check image in step. FiltersList is read by position: index 0 for data
 * sources, 1 for statuses, 3 for periods. Period items act as a single choice and rewrite the view
 * model's genericAuditFilterModel, while the data-source and status groups each have an "All" item
 * that sets its whole group and is re-synced with the other items after every tap.
 */
using Evsavik.Models;

using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evsavik.Helpers;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Models.Audit;

namespace Evsavik.Controls.GenericAuditControls
{
    public partial class MyAuditFiltersControl : ContentView
    {
        private AuditsAndActionsViewModel _auditsAndActionsViewModel;
        public MyAuditFiltersControl()
        {
            InitializeComponent();
            // Black at alpha 0.4 gives a dimmed, translucent backdrop behind the filter panel.
            BackgroundColor = new Color(0, 0, 0, 0.4);
            _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;
        }
        private void OnFilterItem_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Each tappable row is a StackLayout bound to one FilterItemsModel; any other
                // sender type throws and goes to the catch below.
                var selectedModel = ((StackLayout)sender).BindingContext as FilterItemsModel;

                // Tapping the period that is already chosen does nothing, so a chosen period
                // cannot be cleared by tapping it again.
                if(selectedModel.FilterType == (int)FilterType.Period)
                {
                    if (selectedModel.IsChecked)
                        return;
                }

                selectedModel.IsChecked = !selectedModel.IsChecked;
                selectedModel.CheckedImage = selectedModel.IsChecked ? "checkFilter.png" : "uncheckFilter.png";

                // Read again on every tap, so the handler uses whatever binding context the view
                // has at that moment rather than the value captured in the constructor.
                _auditsAndActionsViewModel = BindingContext as AuditsAndActionsViewModel;

                // The "All" item of the data-source group copies its new state onto every item in
                // that group, itself included.
                if (selectedModel.FilterType == (int)FilterType.DataSrc && selectedModel.Name == "All")
                {
                    if (selectedModel.IsChecked)
                    {
                        _auditsAndActionsViewModel.FiltersList.ToList()[0].ForEach(y => y.IsChecked = true);
                        _auditsAndActionsViewModel.FiltersList.ToList()[0].ForEach(y => y.CheckedImage = "checkFilter.png");
                    }
                    else
                    {
                        _auditsAndActionsViewModel.FiltersList.ToList()[0].ForEach(y => y.IsChecked = false);
                        _auditsAndActionsViewModel.FiltersList.ToList()[0].ForEach(y => y.CheckedImage = "uncheckFilter.png");
                    }
                }

                if (selectedModel.FilterType == (int)FilterType.Status && selectedModel.Name == "All")
                {
                    if (selectedModel.IsChecked)
                    {
                        _auditsAndActionsViewModel.FiltersList.ToList()[1].ForEach(y => y.IsChecked = true);
                        _auditsAndActionsViewModel.FiltersList.ToList()[1].ForEach(y => y.CheckedImage = "checkFilter.png");
                    }
                    else
                    {
                        _auditsAndActionsViewModel.FiltersList.ToList()[1].ForEach(y => y.IsChecked = false);
                        _auditsAndActionsViewModel.FiltersList.ToList()[1].ForEach(y => y.CheckedImage = "uncheckFilter.png");
                    }
                }

                // Period items behave like radio buttons: every other item in group 3 is cleared.
                // The filter model is then replaced with a new one, which drops any earlier
                // settings on it, before the period is set from the item's name. A name that
                // matches none of the cases leaves SelectedPeriodFilter at its default.
                if (selectedModel.FilterType == (int)FilterType.Period)
                {
                    var relatedStatus = _auditsAndActionsViewModel.FiltersList.ToList()[3].Where(y => y.Name != selectedModel.Name).ToList();

                    relatedStatus.ForEach(x => x.IsChecked = false);
                    relatedStatus.ForEach(x => x.CheckedImage = "uncheckFilter.png");

                    _auditsAndActionsViewModel.genericAuditFilterModel = new GenericAuditFilterModel();

                    if ((selectedModel.Name == "This Week"))
                        _auditsAndActionsViewModel.genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Week;
                    else if (selectedModel.Name == "This Month")
                        _auditsAndActionsViewModel.genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Month;
                    else if (selectedModel.Name == "This Quarter")
                        _auditsAndActionsViewModel.genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Quarter;
                    else if (selectedModel.Name == "This Year")
                        _auditsAndActionsViewModel.genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.This_Year;
                    else if (selectedModel.Name == "All")
                        _auditsAndActionsViewModel.genericAuditFilterModel.SelectedPeriodFilter = (int)PeriodType.None;
                }

                // Re-syncs "All" with its group. With "All" plus three sources, checking the third
                // while the other two are checked gives 3 == 4 - 1, so "All" turns on. Clearing
                // any one gives 2, so "All" is cleared.
                if (((_auditsAndActionsViewModel.FiltersList[0]).Where(x => x.IsChecked && x.Name != "All").ToList()).Count == _auditsAndActionsViewModel.FiltersList[0].Count - 1)
                {
                    _auditsAndActionsViewModel.FiltersList[0].ForEach(x => x.IsChecked = true);
                    _auditsAndActionsViewModel.FiltersList[0].ForEach(x => x.CheckedImage = "checkFilter.png");
                }
                else
                {
                    // If the group has no "All" item, FirstOrDefault returns null and this line
                    // throws into the catch.
                    _auditsAndActionsViewModel.FiltersList[0].FirstOrDefault(x => x.Name == "All").IsChecked = false;
                    _auditsAndActionsViewModel.FiltersList[0].FirstOrDefault(x => x.Name == "All").CheckedImage = "uncheckFilter.png";
                }

                // The same rule applies to the status group at index 1.
                if (((_auditsAndActionsViewModel.FiltersList[1]).Where(x => x.IsChecked && x.Name != "All").ToList()).Count == _auditsAndActionsViewModel.FiltersList[1].Count - 1)
                {
                    _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.IsChecked = true);
                    _auditsAndActionsViewModel.FiltersList[1].ForEach(x => x.CheckedImage = "checkFilter.png");
                }
                else
                {
                    _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name == "All").IsChecked = false;
                    _auditsAndActionsViewModel.FiltersList[1].FirstOrDefault(x => x.Name == "All").CheckedImage = "uncheckFilter.png";
                }
            }
            catch (Exception ex)
            {
                // Changes made before the exception are not rolled back; the error is only logged.
                LoggingManager.Error(ex);
            }
        }

        private void OnSectionSelected(object sender, EventArgs e)
        {

        }
    }
}
