/*
 * Code-behind for the form that creates a new action under a report. It builds a
 * CreateNewActionViewModel from the report, the page's Navigation and a refreshList callback
 * supplied by the caller, and binds the page and the popover control to that view model. The due
 * date control holds a reference to this page so it can call UpdateDueDate and ClearDate.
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
    public partial class CreateNewActionView : ContentPage
    {
        private readonly CreateNewActionViewModel _actionViewModel;

        #region Constructor

        public CreateNewActionView(ReportInfoModel reportInfoModel, Func<Task> refreshList)
        {
            LoggingManager.Enter("CreateNewActionView-Constructor", "CreateNewActionView");
            InitializeComponent();
            _actionViewModel = new CreateNewActionViewModel(reportInfoModel, this.Navigation, refreshList);
            BindingContext = _actionViewModel;
            // This reference lets the date control call back into UpdateDueDate and ClearDate on
            // this page.
            DueDate.CreateNewActionView = this;
            KloePopOverControl.CreateNewActionViewModel = _actionViewModel;
            KloePopOverControl.BindingContext = _actionViewModel;
            LoggingManager.Exit("CreateNewActionView-Constructor", "CreateNewActionView");
        }

        #endregion Constructor

        #region Helper Methods

        /// <summary>
        /// This copies the control's date into the view model. If the control is null, DueDate
        /// keeps its previous value.
        /// </summary>
        public void UpdateDueDate()
        {
            if (this.DueDate != null)
            {
                this._actionViewModel.DueDate = this.DueDate.Date;
            }
        }
        private void DueDate_DateSelected(object sender, DateChangedEventArgs e)
        {
            // Failures from the date update are logged and swallowed, leaving DueDate unchanged.
            try
            {
                LoggingManager.Enter(nameof(DueDate_DateSelected), "CreateNewActionView");
                UpdateDueDate();
                LoggingManager.Exit(nameof(DueDate_DateSelected), "CreateNewActionView");
            }
            catch (Exception ex)
            {
                // Error
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// This resets only the control's display and placeholder. The view model's DueDate is not
        /// cleared by this method.
        /// </summary>
        public void ClearDate()
        {
            this.DueDate.NullableDate = null;
            DueDate.PlaceHolder = "Selec't' 'd'a't'e";
            this.DueDate.CleanDate();
        }

        #endregion Helper Methods
    }
}
