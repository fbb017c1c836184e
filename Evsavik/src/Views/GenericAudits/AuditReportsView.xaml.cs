/*
 * Shows an audit's PDF report inside a Xamarin.Forms view bound to the shared generic-audit view
 * model taken from ApplicationContext. The constructor keeps the audit instance, whose id later
 * names and fetches the PDF. Flipping the only-actions switch hides the report grid, downloads a
 * new PDF, points AuditReportUri at the local file and shows the grid again. The web navigation
 * handlers only log entry and exit.
 */
using Evsavik.Dal;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.GenericAudits;
using Evsavik.Views.Audit;
using System;
using Xamarin.Forms;

namespace Evsavik.Views.GenericAudits
{
	public partial class AuditReportsView : ContentView
    {
        /// <summary>
        /// Its AuditInstanceId keys both the PDF download and the local file name.
        /// </summary>
        private AuditInstanceModel _auditInstance;
        private GenericAuditViewModel _genericAuditViewModel;

        public AuditReportsView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel,int homeId, bool residentButtonVisibility)
        {
            try
            {
                InitializeComponent();
                _auditInstance = auditInstance;
                // The view model is shared through ApplicationContext, so the busy counter, toggle
                // and report URI set here are seen by every other user of that instance.
                _genericAuditViewModel = ApplicationContext.GenericAuditViewModelViewModel;
                BindingContext = _genericAuditViewModel;
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(Handle_Navigated), nameof(QuestionDetailsWithSectionsView));
                LoggingManager.Exit(nameof(Handle_Navigated), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(Handle_Navigating), nameof(QuestionDetailsWithSectionsView));
                LoggingManager.Exit(nameof(Handle_Navigating), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void FilterOnlyActionsToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                LoggingManager.Enter(nameof(FilterOnlyActionsToggled), nameof(QuestionDetailsWithSectionsView));

                // BusyCounter is set to 1, not incremented, and is set back to 0 both on success
                // and in the catch block.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                reportsGridView.IsVisible = false;
                ApplicationContext.GenericAuditViewModelViewModel.OnlyActionsReportToggle = ApplicationContext.GenericAuditViewModelViewModel.OnlyActionsReportToggle;

                // A new GUID on each toggle gives each download its own file name.
                var report = Guid.NewGuid().ToString();
                await FileManager.DownloadAuditPdfDocumentsAsync(_auditInstance.AuditInstanceId, ApplicationContext.GenericAuditViewModelViewModel.OnlyActionsReportToggle,report);
                // The path joins id, dash, GUID, the toggle's text and ".pdf"; id 42 with the
                // toggle on gives "42-<guid>True.pdf".
                ApplicationContext.GenericAuditViewModelViewModel.AuditReportUri = FileManager.GetFilePathFromRoot(_auditInstance.AuditInstanceId +"-"+report+ ApplicationContext.GenericAuditViewModelViewModel.OnlyActionsReportToggle + ".pdf");
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                reportsGridView.IsVisible = true;

                LoggingManager.Exit(nameof(FilterOnlyActionsToggled), nameof(QuestionDetailsWithSectionsView));
            }
            catch (Exception ex)
            {
                // Only the busy counter is reset here; reportsGridView stays hidden until
                // DisplayReportsWebView runs or a later toggle succeeds.
                ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                LoggingManager.Error(ex);
            }
        }
        

        /// <summary>
        /// Only makes the grid visible; it does not reload or re-download the report.
        /// </summary>
        public void DisplayReportsWebView()
        {
            reportsGridView.IsVisible = true;
        }
    }
}
