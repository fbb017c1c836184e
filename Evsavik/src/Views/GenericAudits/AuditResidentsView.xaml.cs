/*
 * Page that lists residents for one audit instance and forwards a tapped resident to that audit.
 * The constructor creates an AuditResidentsViewModel, makes it the binding context and gives it a
 * back-reference to this page. OnAppearing reloads the view model's data only when
 * ApplicationContext.IsFromNewServiceUserPage is set. A selection assigns the resident, then
 * navigates to the audit page, with BusyCounter raised around both awaits. Exceptions are logged,
 * not rethrown.
 */
using Evsavik.Controls;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.GenericAudits;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class AuditResidentsView : CustomBackButtonControl
    {
        /// <summary>
        /// Stays null if the constructor throws before the view model is created, which is why
        /// OnAppearing checks it.
        /// </summary>
        AuditResidentsViewModel _auditResidentsViewModel;
        public AuditResidentsView(AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel)
        {
            try
            {
                LoggingManager.Enter(nameof(AuditResidentsView) + "-Constructor",
                    nameof(AuditResidentsView));
                InitializeComponent();
                NavigationPage.SetBackButtonTitle(this, "Back");
                AuditInstanceLabel.Text = genericAuditsModel.AuditName;
                this._auditResidentsViewModel = new AuditResidentsViewModel(Navigation, auditInstance, genericAuditsModel);
                this.BindingContext = this._auditResidentsViewModel;
                this._auditResidentsViewModel.AuditResidentsView = this;
                LoggingManager.Exit(nameof(AuditResidentsView) + "-Constructor",
                    nameof(AuditResidentsView));
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Both conditions are required; otherwise the data loaded at construction is kept.
                if (ApplicationContext.IsFromNewServiceUserPage && this._auditResidentsViewModel != null)
                {
                    this._auditResidentsViewModel.InitializeData();
                }

            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }
        /// <summary>
        /// Async void event handler, so every failure must be caught here, as nothing awaits it.
        /// </summary>
        async void OnResidentSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(this.OnResidentSelected),
                    nameof(AuditResidentsView));
                // The as-cast yields null for a cleared or non-ResidentDto selection, which then
                // skips all work.
                var resident = ((ListView)sender).SelectedItem as ResidentDto;
                if (resident != null)
                {
                    _auditResidentsViewModel.BusyCounter = 1;
                  // The resident is assigned before navigating, so the audit page opens with that
                  // resident.
                  await  _auditResidentsViewModel.AssignSelectedResidentToAudit(resident);
              await     _auditResidentsViewModel.GoToAuditPage();
                    _auditResidentsViewModel.BusyCounter = 0;
                }
                LoggingManager.Exit(nameof(this.OnResidentSelected),
                    nameof(AuditResidentsView));
            }
            catch (Exception ex)
            {
                // Clears the busy state that the failed await left at 1.
                _auditResidentsViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
    }
}
