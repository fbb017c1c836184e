/*
 * Shows one audit as a tabbed page and fills each tab only when the user selects it. The
 * constructor builds a GenericAuditViewModel and binds the page to it, then registers a tab-change
 * handler that picks a loader by tab position. Those loads run on the view model held in
 * ApplicationContext, which raises and clears its BusyCounter around each call.
 */
using System;
using Evsavik.Helpers;
using Evsavik.Models;
using Evsavik.ViewModel.GenericAudits;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.GenericAudits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuditSectionsView : Controls.FloatingTabbedPage
    {
        /// <summary>
        /// The view model built in the constructor, which also serves as the page's BindingContext.
        /// </summary>
        private GenericAuditViewModel _genericAuditViewModel;

        public AuditSectionsView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility)
        {
            try
            {
                LoggingManager.Enter(nameof(AuditSectionsView) + "-" + "Constructor", null);
                InitializeComponent();

                Title = genericAuditsModel.AuditName;

                // The page's own Navigation is handed over so the view model can push or pop
                // pages.
                _genericAuditViewModel = new GenericAuditViewModel(title, auditInstance, genericAuditsModel, homeId, residentButtonVisibility, this.Navigation);
                BindingContext = _genericAuditViewModel;

                CurrentPageChanged += async (sender, e) =>
                {
                    // A page not found in Children gives -1, and any position past 3 also matches
                    // no branch, so nothing loads.
                    int pageIndex = Children.IndexOf(CurrentPage);
                    try
                    {

                    // Position order: 0 questions, 1 actions, 2 summary, 3 report; reordering the
                    // tabs changes which loader runs.
                    if (pageIndex == 0)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                        await ApplicationContext.GenericAuditViewModelViewModel.LoadAuditRelatedQuestions(false);
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    }
                    else if (pageIndex == 1)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                        await ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData();
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    }
                    else if (pageIndex == 2)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                        await ApplicationContext.GenericAuditViewModelViewModel.LoadAuditSummarydata();
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    }
                    else if (pageIndex == 3)
                    {
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 1;
                        await ApplicationContext.GenericAuditViewModelViewModel.ViewAuditReportCommandHandler();
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    }
                    }
                    catch (Exception ex)
                    {
                        // Resetting here keeps a failed load from leaving BusyCounter at 1.
                        LoggingManager.Error(ex);
                        ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                    }
                };

                // Sets the tab bar colours after InitializeComponent, so they replace any set in
                // XAML.
                SetValue(BarBackgroundColorProperty, Color.FromHex("#1c3965"));
                SetValue(BarTextColorProperty, Color.White);
                LoggingManager.Exit(nameof(AuditSectionsView) + "-" + "Constructor", null);
            }
            catch (Exception e)
            {
                // The error is logged and not rethrown, so the caller still gets the page even if
                // set-up stopped partway.
                LoggingManager.Error(e);
            }
        }
    }
}
