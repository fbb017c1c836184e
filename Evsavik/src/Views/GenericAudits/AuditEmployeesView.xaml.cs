using System;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditEmployeesView : Controls.CustomBackButtonControl
    {
        /// <summary>
        /// Created in the constructor; it stays null if the constructor throws before this
        /// assignment, which is why OnAppearing checks it.
        /// </summary>
        AuditEmployeesViewModel _auditEmployeesViewModel;
        public AuditEmployeesView(AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel)
        {
            try
            {
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                AuditInstanceLabel.Text = genericAuditsModel.AuditName;

                // The view model gets a back-reference to this page, and the page also becomes its
                // binding context, so both sides can reach each other.
                _auditEmployeesViewModel = new AuditEmployeesViewModel(Navigation, auditInstance, genericAuditsModel)
                {
                    AuditEmployeesView = this
                };

                // Stores this page on the shared ApplicationContext, replacing any page stored
                // there before.
                ApplicationContext.AuditEmployeesView = this;
                BindingContext = _auditEmployeesViewModel;
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }

        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Data is reloaded only when the shared IsFromAddEmployeePage flag is set; this
                // method reads the flag but never clears it.
                if (ApplicationContext.IsFromAddEmployeePage && _auditEmployeesViewModel != null)
                {
                    await _auditEmployeesViewModel.InitializeData();
                }
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async void OnEmployeeSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // The cast throws if the sender is not a ListView, and the catch below logs that.
                var listView = (ListView)sender;
                var selectedGroupItem = listView.SelectedItem as EmployeeDto;
                // The selection is null when it is cleared or not an EmployeeDto, and such events
                // are ignored.
                if (selectedGroupItem != null)
                {
                    // The employee is assigned to the audit first, and only after that does
                    // navigation to the audit page start.
                    _auditEmployeesViewModel.BusyCounter = 1;
                    _auditEmployeesViewModel.SelectedEmployee = selectedGroupItem;
                    await _auditEmployeesViewModel.AssignEmployeeToAudit();
                    await _auditEmployeesViewModel.GoToAuditPage();
                    _auditEmployeesViewModel.BusyCounter = 0;

                }
            }
            catch (Exception exception)
            {
                LoggingManager.Error(exception);
            }
        }
    }
}
