/*
 * Hosts one audit as a single page with four switchable panes (questions, actions, summary and
 * reports) by swapping them in and out of one container rather than using a tab control. The
 * constructor builds a GenericAuditViewModel, binds the page to it, stores both the view model and
 * the page in Helpers.ApplicationContext, and creates each pane view once. Tab taps, segment
 * changes or Handle_ValueChanged then clear MainPageContainer, add the chosen pane and ask the
 * view model to load that pane's data, with BusyCounter set around the await. Toggling the
 * actions-only filter downloads a fresh report PDF and points AuditReportUri at it.
 */
namespace Evsavik.Views.GenericAudits
{
    using System;
    using System.Threading.Tasks;

    using Evsavik.Dal;
    using Evsavik.Models;
    using Evsavik.ViewModel.GenericAudits;

    using SegmentedControl.FormsPlugin.Abstractions;

    using Xamarin.Forms;

    public partial class CustomTabbedPageView : ContentPage
    {
        /// <summary>
        /// The view model bound to this page. Every tab handler loads data through it.
        /// </summary>
        GenericAuditViewModel _genericAuditViewModel;
        AuditInstanceModel _auditInstance;
        GenericAuditsModel _genericAuditsModel;
        string _title;
        int _homeId;
        bool _residentButtonVisibility;

        /// <summary>
        /// Each pane is built once in the constructor and reattached on every switch, so a pane
        /// keeps its object state between visits.
        /// </summary>
        public AuditQuestionsView AuditQuestionsView { get; set; }
        public AuditActionsView AuditActionsView { get; set; }
        public AuditSummaryView AuditSummaryView { get; set; }
        public AuditReportsView AuditReportsView { get; set; }

        public CustomTabbedPageView(string title, AuditInstanceModel auditInstance, GenericAuditsModel genericAuditsModel, int homeId, bool residentButtonVisibility = false)
        {
            InitializeComponent();

            // The page title comes from the audit model's AuditName. The title parameter only goes
            // to the view model and the panes.
            this.Title = genericAuditsModel.AuditName;
            _genericAuditViewModel = new GenericAuditViewModel(title, auditInstance, genericAuditsModel, homeId, residentButtonVisibility, this.Navigation);
            _title = title;
            _homeId = homeId;
            _residentButtonVisibility = residentButtonVisibility;
            this._auditInstance = auditInstance;
            this._genericAuditsModel = genericAuditsModel;
            this.BindingContext = _genericAuditViewModel;
            // The segment handlers below read the view model back from this shared slot, so they
            // act on whichever CustomTabbedPageView was constructed most recently.
            Helpers.ApplicationContext.GenericAuditViewModelViewModel = _genericAuditViewModel;
            Helpers.ApplicationContext.CustomTabbedPageView = this;


            AuditQuestionsView = new AuditQuestionsView(title, auditInstance, genericAuditsModel, homeId, residentButtonVisibility, this.Navigation);
            AuditQuestionsView.HorizontalOptions = LayoutOptions.FillAndExpand;
            AuditQuestionsView.VerticalOptions = LayoutOptions.FillAndExpand;
            AuditActionsView = new AuditActionsView(this.Navigation);
            AuditActionsView.HorizontalOptions = LayoutOptions.FillAndExpand;
            AuditActionsView.VerticalOptions = LayoutOptions.FillAndExpand;
            AuditSummaryView = new AuditSummaryView(_auditInstance, this.Navigation);
            AuditSummaryView.HorizontalOptions = LayoutOptions.FillAndExpand;
            AuditSummaryView.VerticalOptions = LayoutOptions.FillAndExpand;
            AuditReportsView = new AuditReportsView(title, auditInstance, genericAuditsModel, homeId, residentButtonVisibility);
            AuditReportsView.HorizontalOptions = LayoutOptions.FillAndExpand;
            AuditReportsView.VerticalOptions = LayoutOptions.FillAndExpand;
            // Questions is the starting pane. SetActiveTab highlights its bar and hides
            // PdfDisplayGrid before the pane is added.
            var defaultTabView = AuditQuestionsView;
            SetActiveTab(true, false, false, false);
            MainPageContainer.Children.Add(defaultTabView);
        }


        /// <summary>
        /// Shows the questions pane first and then reloads its data. The load is skipped when
        /// ApplicationContext holds no view model, even though the call itself uses this page's own
        /// field.
        /// </summary>
        private async void QuestionsTab_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                SetActiveTab(true, false, false, false);
                MainPageContainer.Children.Clear();
                var auditQuestionsView = AuditQuestionsView;
                MainPageContainer.Children.Add(auditQuestionsView);

                if (Helpers.ApplicationContext.GenericAuditViewModelViewModel != null)
                {
                    // BusyCounter is assigned rather than incremented, so overlapping loads from
                    // quick tab switches share one flag and the first load to finish resets it to
                    // 0. If the load throws, the catch only logs and the flag is left at 1.
                    _genericAuditViewModel.BusyCounter = 1;
                    await _genericAuditViewModel.LoadAuditRelatedQuestions(false).ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Delegates to the public OpenActionsTab, which has its own catch. Because of that, this
        /// handler's catch only sees exceptions OpenActionsTab does not handle itself.
        /// </summary>
        private async void ActionsTab_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                await OpenActionsTab().ConfigureAwait(true);
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Public so that code holding the page can switch straight to the actions pane. It
        /// performs the same highlight, pane swap and guarded load sequence as the questions tab.
        /// </summary>
        public async Task OpenActionsTab()
        {
            try
            {
                SetActiveTab(false, true, false, false);
                MainPageContainer.Children.Clear();
                var auditActionsView = AuditActionsView;
                MainPageContainer.Children.Add(auditActionsView);
                if (Helpers.ApplicationContext.GenericAuditViewModelViewModel != null)
                {
                    _genericAuditViewModel.BusyCounter = 1;
                    await _genericAuditViewModel.LoadAuditActionsData().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                }
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows the summary pane and then awaits the summary data load on the view model.
        /// </summary>
        private async void SummaryTab_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                SetActiveTab(false, false, true, false);
                MainPageContainer.Children.Clear();
                var auditSummaryView = AuditSummaryView;
                MainPageContainer.Children.Add(auditSummaryView);

                _genericAuditViewModel.BusyCounter = 0;
                await _genericAuditViewModel.LoadAuditSummarydata().ConfigureAwait(true);
                _genericAuditViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// The reports tab adds no pane to the container. SetActiveTab makes PdfDisplayGrid visible
        /// instead, and ViewAuditReportCommandHandler supplies the report content.
        /// </summary>
        private async void ReportsTab_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                SetActiveTab(false, false, false, true);
                MainPageContainer.Children.Clear();
                _genericAuditViewModel.BusyCounter = 1;
                await _genericAuditViewModel.ViewAuditReportCommandHandler().ConfigureAwait(true);
                _genericAuditViewModel.BusyCounter = 0;
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Maps a segment index to a pane: 0 is questions, 1 actions, 2 summary, 3 reports, and any
        /// other value does nothing. It does not call SetActiveTab, so the bar highlight and
        /// PdfDisplayGrid visibility stay as the last tab tap left them. Index 3 also adds
        /// AuditReportsView to the container.
        /// </summary>
        public async void Handle_ValueChanged(object o, int e)
        {
            switch (e)
            {
                case 0:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditQuestionsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditRelatedQuestions(false).ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 1:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditActionsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 2:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditSummaryView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditSummarydata().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 3:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditReportsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await _genericAuditViewModel.ViewAuditReportCommandHandler().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;

            }

        }

        /// <summary>
        /// Same index-to-pane mapping as Handle_ValueChanged, driven by the segmented control's
        /// NewValue. For example, a NewValue of 2 shows the summary pane and loads the summary
        /// data.
        /// </summary>
        private async void SegControl_ValueChanged(object sender, SegmentedControl.FormsPlugin.Abstractions.ValueChangedEventArgs e)
        {
            switch (e.NewValue)
            {
                case 0:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditQuestionsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditRelatedQuestions(false).ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 1:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditActionsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditActionsData().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 2:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditSummaryView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await Helpers.ApplicationContext.GenericAuditViewModelViewModel.LoadAuditSummarydata().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
                case 3:
                    MainPageContainer.Children.Clear();
                    MainPageContainer.Children.Add(AuditReportsView);
                    _genericAuditViewModel.BusyCounter = 1;
                    await _genericAuditViewModel.ViewAuditReportCommandHandler().ConfigureAwait(true);
                    _genericAuditViewModel.BusyCounter = 0;
                    break;
            }
        }

        /// <summary>
        /// Each flag colours its tab bar with the accent colour when true and makes it transparent
        /// otherwise, and PdfDisplayGrid is visible only for reports. Callers here pass exactly one
        /// true. Passing all false clears every highlight and hides the PDF grid.
        /// </summary>
        private void SetActiveTab(bool isQuestionstab = false, bool isActionsTab = false, bool isSummaryTab = false, bool isReportsTab = false)
        {
            this.PdfDisplayGrid.IsVisible = isReportsTab;
            ActionsTabBoxView.BackgroundColor = isActionsTab ? Color.FromHex("#007acc") : Color.Transparent;
            QuestionsTabBoxView.BackgroundColor = isQuestionstab ? Color.FromHex("#007acc") : Color.Transparent;
            SummaryTabBoxView.BackgroundColor = isSummaryTab ? Color.FromHex("#007acc") : Color.Transparent;
            ReportsTabBoxView.BackgroundColor = isReportsTab ? Color.FromHex("#007acc") : Color.Transparent;
        }

        /// <summary>
        /// Web view navigation hook that only writes enter and exit log entries. It neither
        /// inspects nor cancels the navigation.
        /// </summary>
        private void Handle_Navigated(object sender, WebNavigatedEventArgs e)
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(Handle_Navigated), "QuestionDetailsWithSectionsView");
                Helpers.LoggingManager.Exit(nameof(Handle_Navigated), "QuestionDetailsWithSectionsView");
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Pre-navigation counterpart of Handle_Navigated that also only logs enter and exit.
        /// </summary>
        private void Handle_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(Handle_Navigating), "QuestionDetailsWithSectionsView");
                Helpers.LoggingManager.Exit(nameof(Handle_Navigating), "QuestionDetailsWithSectionsView");
            }
            catch (Exception ex)
            {
                Helpers.LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Regenerates the report PDF when the actions-only switch changes. The report grid is
        /// hidden while the download runs and shown again once AuditReportUri points at the new
        /// file.
        /// </summary>
        private async void FilterOnlyActionsToggled(object sender, ToggledEventArgs e)
        {
            try
            {
                Helpers.LoggingManager.Enter(nameof(FilterOnlyActionsToggled), "QuestionDetailsWithSectionsView");
                _genericAuditViewModel.BusyCounter = 1;
                this.reportsGridView.IsVisible = false;
                _genericAuditViewModel.OnlyActionsReportToggle = _genericAuditViewModel.OnlyActionsReportToggle;
                // A fresh GUID per toggle gives every download a distinct file name, so
                // AuditReportUri changes value on each toggle.
                var uniqueString = Guid.NewGuid().ToString();
                await FileManager.DownloadAuditPdfDocumentsAsync(_auditInstance.AuditInstanceId, _genericAuditViewModel.OnlyActionsReportToggle, uniqueString);
                // The path is built from the same instance id, GUID and flag that were passed to
                // the download. For example, id 42, GUID g and a true flag give "42-gTrue.pdf",
                // since bool.ToString yields "True" or "False".
                _genericAuditViewModel.AuditReportUri = FileManager.GetFilePathFromRoot(_auditInstance.AuditInstanceId.ToString() + "-" + uniqueString+_genericAuditViewModel.OnlyActionsReportToggle.ToString() + ".pdf");
                _genericAuditViewModel.BusyCounter = 0;
                this.reportsGridView.IsVisible = true;
                Helpers.LoggingManager.Exit(nameof(FilterOnlyActionsToggled), "QuestionDetailsWithSectionsView");
            }
            catch (Exception ex)
            {
                // The busy flag is reset through the shared ApplicationContext view model.
                // reportsGridView stays hidden after a failure because the line that shows it is
                // skipped.
                Helpers.ApplicationContext.GenericAuditViewModelViewModel.BusyCounter = 0;
                Helpers.LoggingManager.Error(ex);
            }
        }
    }
}
