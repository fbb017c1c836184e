/*
 * Code-behind for the list of actions under one report, with a date range filter and a toggled
 * sort panel. The constructor builds an ActionsViewModel from the report, the LoadValues callback
 * and the page's Navigation, then gives itself to both date controls and to the view model so they
 * can call the public methods here. A date pick copies the control's date into StartDate or
 * EndDate and asks the view model to re-filter. Selecting an action stores it and a new
 * ActionsTabbedViewModel on ApplicationContext before opening the tabbed detail page that reads
 * them.
 */
namespace Evsavik.Views.HomeVisit
{
    using Evsavik.Helpers;
    using Evsavik.Models.HomeVisit;
    using Evsavik.ViewModel.HomeVisit;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActionsView : ContentPage
    {
        #region Variables

        private readonly ActionsViewModel _actionsViewModel;
        /// <summary>
        /// Tracks whether the sort panel is open. ShowSortOptions flips it together with the
        /// panel's visibility.
        /// </summary>
        private bool _isSortOptionsOpened = false;

        #endregion Variables

        #region Constructor

        public ActionsView(ReportInfoModel reportInfo)
        {
            LoggingManager.Enter("ActionsView-Constructor", "ActionsView");

            InitializeComponent();
            // LoadValues is passed in as a callback, and the view model decides when to call it
            // with a start date.
            _actionsViewModel = new ActionsViewModel(reportInfo, LoadValues, this.Navigation);
            BindingContext = _actionsViewModel;
            DateFrom.ActionsView = this;
            DateTo.ActionsView = this;
            _actionsViewModel.ActionView = this;

            LoggingManager.Exit("ActionsView-Constructor", "ActionsView");
        }

        #endregion Constructor

        #region Helper Methods

        private void LoadValues(DateTime? dateFrom)
        {
            LoggingManager.Enter("LoadValues", "ActionsView");
            // A null date leaves the start control and StartDate untouched.
            if (dateFrom.HasValue)
            {
                try
                {
                    DateFrom.Date = dateFrom.Value;
                    // StartDate is set directly here without calling GetAllFilteredList, so this
                    // step does not re-filter the list.
                    _actionsViewModel.StartDate = DateFrom.Date;

                    // The date is shown as placeholder text in day, month, four-digit year order
                    // separated by hyphens, and NullableDate is then reset.
                    DateFrom.PlaceHolder = dateFrom.Value.ToString("dd-MM-yyyy");
                    DateFrom.NullableDate = null;
                    DateFrom.CleanDate();
                }
                catch (Exception ex)
                {
                    LoggingManager.Error(ex);
                }
            }
            LoggingManager.Exit("LoadValues", "ActionsView");
        }

        private void ShowSortOptions(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(ShowSortOptions), "ActionsView");

                // This toggles the panel: if closed it opens, and if open it closes.
                if (!_isSortOptionsOpened)
                {
                    SortOptionsStack.IsVisible = true;
                    _isSortOptionsOpened = true;
                }
                else
                {
                    SortOptionsStack.IsVisible = false;
                    _isSortOptionsOpened = false;
                }

                LoggingManager.Exit(nameof(ShowSortOptions), "ActionsView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        private void EndDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(EndDate_DateSelected), "ActionsView");
                UpdateDateEnded();
                LoggingManager.Exit(nameof(EndDate_DateSelected), "ActionsView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        private void StartDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(StartDate_DateSelected), "ActionsView");
                UpdateDateStarted();
                LoggingManager.Exit(nameof(StartDate_DateSelected), "ActionsView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles when item is tapped in actions list.
        /// </summary>
        private void OnActionsTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnActionsTapped", "ActionsView");
                ((ListView)sender).SelectedItem = null;
                LoggingManager.Exit("OnActionsTapped", "ActionsView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Handles when item is selected in groups list.
        /// </summary>
        private async void OnActionItemSelected(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("OnActionItemSelected", "ActionsView");

                // The sender is the tapped Frame, whose binding context is the row's ActionsModel.
                // Any other context gives null, and nothing happens.
                var item = ((Frame)sender).BindingContext as ActionsModel;
                if (item != null)
                {
                    ApplicationContext.SelectedAction = item;

                    // The tabbed view model is built on a background thread and stored before
                    // navigating, so the tabbed pages can read it in their constructors.
                    // RefereshList is passed so that view can refresh this list.
                    await Task.Run(() => ApplicationContext.ActionTabbedViewModel = new ViewModel.HomeVisit.ActionsTabbedViewModel(ApplicationContext.SelectedAction,
                    this.Navigation, this._actionsViewModel.RefereshList));

                    await Helper.NavigateToAsync(new ActionsTabbedView(_actionsViewModel.RefereshList), Navigation);
                }
                LoggingManager.Exit("OnActionItemSelected", "ActionsView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This is public so the start date control can call it. The null checks guard against a
        /// call before the control or view model exists.
        /// </summary>
        public void UpdateDateStarted()
        {
            LoggingManager.Enter(nameof(this.UpdateDateStarted), "ActionsView");
            if (this.DateFrom != null && this._actionsViewModel != null)
            {
                this._actionsViewModel.StartDate = this.DateFrom.Date;
                _actionsViewModel.GetAllFilteredList();
            }
            LoggingManager.Exit(nameof(this.UpdateDateStarted), "ActionsView");
        }

        /// <summary>
        /// This mirrors UpdateDateStarted for the end date: it sets EndDate and then re-filters.
        /// </summary>
        public void UpdateDateEnded()
        {
            LoggingManager.Enter(nameof(this.UpdateDateEnded), "ActionsView");
            if (this.DateTo != null && this._actionsViewModel != null)
            {
                this._actionsViewModel.EndDate = this.DateTo.Date;
                _actionsViewModel.GetAllFilteredList();
            }
            LoggingManager.Exit(nameof(this.UpdateDateEnded), "ActionsView");
        }

        public void MakeSortOptionStackInvisible()
        {
            LoggingManager.Enter(nameof(MakeSortOptionStackInvisible), "ActionsView");
            SortOptionsStack.IsVisible = false;
            LoggingManager.Exit(nameof(MakeSortOptionStackInvisible), "ActionsView");
        }

        /// <summary>
        /// This resets only the control's display. StartDate in the view model is not changed here.
        /// </summary>
        public void ClearFromDate()
        {
            DateFrom.NullableDate = null;
            DateFrom.PlaceHolder = "Selec't' 'd'a't'e";
            DateFrom.CleanDate();
        }

        /// <summary>
        /// As with ClearFromDate, EndDate in the view model is left as it is.
        /// </summary>
        public void ClearToDate()
        {
            DateTo.NullableDate = null;
            DateTo.PlaceHolder = "Selec't' 'd'a't'e";
            DateTo.CleanDate();
        }

        /// <summary>
        /// Clears only the display of the end date; the view model's reset clears EndDate itself.
        /// </summary>
        public void ResetDate()
        {
            LoggingManager.Enter(nameof(ResetDate), "CreateNewActionView");
            this.DateTo.NullableDate = null;
            LoggingManager.Exit(nameof(ResetDate), "CreateNewActionView");
        }

        #endregion Helper Methods
    }
}
