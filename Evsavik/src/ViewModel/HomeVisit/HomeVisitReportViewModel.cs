/*
 * Drives a home visit report screen. It loads the report handed in as a ReportInfoModel, shows its
 * status through three tab images and colors, lets the user edit the observation and
 * items-discussed text in a rich editor, and saves, emails, previews, discards or opens actions
 * for the report. The constructor wires the commands and starts InitializeData on a background
 * task without waiting. Dates go out to the view through the _loadValues callback and come back
 * through DateArrived and DateDeparted. Saving sends the report to the server when online, then
 * writes it locally with an offline flag and calls _refreshReports. ProcessCompleted decides
 * whether the report counts as complete, and _isEmailSendTrue, set only by the email handler,
 * makes the next save record the email as sent.
 */
using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Dal;
using Evsavik.Dtos;
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Services.Local;
using Evsavik.ViewModel.Base;
using Evsavik.Views.HomeVisit;
using Plugin.Toasts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TEditor;
using TEditor.Abstractions;
using Xamarin.Forms;

namespace Evsavik.ViewModel.HomeVisit
{
    public class HomeVisitReportViewModel : ViewModelBase
    {
        #region Declarations
        /// <summary>
        /// The three image fields hold file names for the tab images; they stay null until
        /// InitializeData or ProcessCompleted assigns them.
        /// </summary>
        private string _imageOne;
        private string _imageTwo;
        private string _imageThree;
        private string _areaManager;
        private string _homeManager;
        private string _homeName;
        private string _observationText;
        private string _itemsText;
        private string _firstTabText;
        private string _secondTabText;
        private string _thirdTabText;
        private string _firstTabColor;
        private string _secondTabColor;
        private string _thirdTabColor;
        private string _rating;
        private string _visit;
        /// <summary>
        /// Copies of the text shown in the read-only view; they are refreshed from ObservationText
        /// and ItemsText after each saved edit.
        /// </summary>
        private string _observationTextBeforeEdit;
        private string _itemsTextBeforeEdit;
        private bool _isObservationBeforeEditVisibility;
        private bool _isObservationPlaceHolderVisibility;
        private bool _isItemsPlaceHolderVisibility;
        private bool _isItemsBeforeEditVisibility;
        private bool _observationMessageVisibility;
        private bool _observationDescriptionVisibility;
        private bool _itemsMessageVisibility;
        private bool _itemsDescriptionVisibility;
        /// <summary>
        /// Nullable so it can be bound directly; the constructor sets it from
        /// ReportInfo.IsCompleted, and SaveCommandHandler sets it to true once the report is
        /// complete.
        /// </summary>
        private bool? _isSendEmailVisibility;
        /// <summary>
        /// Becomes true only inside SendEmailCommandHandler, just before it calls
        /// SaveCommandHandler, so that save stamps the email fields and skips the toast.
        /// </summary>
        private bool _isEmailSendTrue;
        /// <summary>
        /// The report being shown; every command reads its ReportInfo for ids, Guid, home and
        /// status.
        /// </summary>
        private readonly ReportInfoModel _reportInfoModel;
        /// <summary>
        /// Callback that hands the stored arrival and departure dates to the view; InitializeData
        /// always calls it on the main thread.
        /// </summary>
        private readonly Action<DateTime?, DateTime?> _loadValues;
        /// <summary>
        /// Callback taking a home name, awaited after saving and after an online discard so the
        /// report list can be reloaded.
        /// </summary>
        private readonly Func<string, Task> _refreshReports;
        private DateTime? _dateArrived;
        private DateTime? _dateDeparted;
        private List<string> _ratings;
        private List<string> _visits;
        private readonly INavigation _navigation;
        /// <summary>
        /// True only while the constructor body runs, because Task.Run returns before
        /// InitializeData finishes.
        /// </summary>
        public bool IsFirstTime = false;
        #endregion

        #region Constructor
        /// <summary>
        /// The reportInfoModel must be non-null with a non-null ReportInfo, since IsCompleted is
        /// read from it straight away.
        /// </summary>
        public HomeVisitReportViewModel(ReportInfoModel reportInfoModel,
            Action<DateTime?, DateTime?> loadValues,
            Func<string, Task> refreshReports,
            INavigation navigation)
        {
            LoggingManager.Enter("HomeVisitReportViewModel-Constructor");
            IsFirstTime = true;
            _isEmailSendTrue = false;
            _reportInfoModel = reportInfoModel;
            _loadValues = loadValues;
            _refreshReports = refreshReports;
            _navigation = navigation;
            ObservationMessageVisibility = true;
            ItemsMessageVisibility = true;
            // GetValueOrDefault turns a null IsCompleted into false, so the send-email control
            // starts hidden unless the report is already marked complete.
            IsSendEmailVisibility = _reportInfoModel.ReportInfo.IsCompleted.GetValueOrDefault();
            SendEmailCommand = new RelayCommand(SendEmailCommandHandler);
            EditItemsCommand = new RelayCommand(EditItemsCommandHandler);
            EditObservationCommand = new RelayCommand(EditObservationCommandHandler);
            PrintPreviewCommand = new RelayCommand(PrintPreviewCommandHandler);
            DiscardCommand = new RelayCommand(DiscardCommandHandler);
            CreateActionCommand = new RelayCommand(CreateActionCommandHandler);
            // These tab colors match the "In Progress" layout and stay in place when
            // InitializeData sees a status it does not recognise.
            FirstTabText = "In Progress";
            SecondTabText = "Complete";
            ThirdTabText = "Submitted";
            FirstTabColor = "#23b7e5";
            SecondTabColor = "#cdcdcd";
            ThirdTabColor = "#cdcdcd";
            // Runs InitializeData on the thread pool and drops the task, so the constructor
            // returns before any report data is loaded; InitializeData catches and logs its own
            // exceptions.
            var _ = Task.Run(InitializeData);
            IsFirstTime = false;
            LoggingManager.Exit("HomeVisitReportViewModel-Constructor");
        }

        #endregion

        #region Action Method
        /// <summary>
        /// Builds a ManagerHomeVisitReport from the current properties and stores it remotely and
        /// locally. It is async void, so the edit and email handlers start it without waiting, and
        /// their next statements run as soon as it reaches its first await.
        /// </summary>
        public async void SaveCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SaveCommandHandler");
                BusyCounter++;
                // ProcessCompleted returns true only when all six fields are filled, and on true
                // it also moves the tab images and colors to the completed layout.
                bool iscompletedValue = ProcessCompleted();
                ManagerHomeVisitReport manageHomeVisitReport = new ManagerHomeVisitReport();
                // IsCompleted is assigned only on true; an incomplete report leaves whatever
                // default ManagerHomeVisitReport gives it.
                if (iscompletedValue)
                {
                    manageHomeVisitReport.IsCompleted = true;
                    IsSendEmailVisibility = true;
                }
                // On the email path the save records the send time as DateTime.Now, clears the
                // failure flag and sets StatusId, so the stored report reflects the email just
                // sent.
                if (_isEmailSendTrue)
                {
                    manageHomeVisitReport.EmailSentDate = DateTime.Now;
                    manageHomeVisitReport.EmailSentFailure = false;
                    manageHomeVisitReport.StatusId = 3;
                }
                manageHomeVisitReport.DateArrived = DateArrived;
                manageHomeVisitReport.DateDeparted = DateDeparted;
                manageHomeVisitReport.Observations = ObservationText;
                manageHomeVisitReport.ItemsDiscussed = ItemsText;
                manageHomeVisitReport.HomeId = _reportInfoModel.ReportInfo.HomeId;
                manageHomeVisitReport.Id = _reportInfoModel.ReportInfo.Id;
                // Maps the chosen display names back to their ids. A Rating or Visit that matches
                // no entry, or is null, yields a null id instead of throwing.
                manageHomeVisitReport.VisitRating = AppConstants.Ratings.FirstOrDefault(x => x.Name == Rating)?.Id;
                manageHomeVisitReport.SupportFreq = AppConstants.Visits.FirstOrDefault(x => x.Name == Visit)?.Id;
                bool _isOffline;
                // When online, the server update is awaited first and the local copy is marked as
                // synced; when offline, the server call is skipped and the local copy is marked
                // offline.
                if (NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await HomeVisitService.Instance.UpdateForm("api/ManagerHomeVisitReport", manageHomeVisitReport);
                    _isOffline = false;
                }
                else
                {
                    _isOffline = true;
                }
                // The Guid is assigned after the server call returns and before the local update.
                manageHomeVisitReport.NewReportGuid = _reportInfoModel.ReportInfo.Guid;
                await HomeVisitLocalService.Instance.UpdateForm(manageHomeVisitReport, _isOffline);
                // Looks up the home row by HomeId to get its name for the refresh; if no row
                // matches, the refresh receives a null name.
                var homeListItemEntity = await LocalDatabaseService.Instance.VillageTable.Where(x => x.Id == _reportInfoModel.ReportInfo.HomeId).FirstOrDefaultAsync();
                await _refreshReports(homeListItemEntity?.Name);
                // The success toast appears only for ordinary saves, not when the save comes from
                // the email handler.
                if (!_isEmailSendTrue)
                {
                    await ShowToaster();
                }

                // A second refresh uses the Home property's value, which comes from
                // ReportInfo.HomeName rather than from the village table.
                await _refreshReports(_homeName);
                BusyCounter--;
                LoggingManager.Exit("SaveCommandHandler");
            }
            catch (Exception ex)
            {
                // Errors are only logged; BusyCounter is lowered so the busy state does not stay
                // raised.
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Override Method
        /// <summary>
        /// Fills the bound properties from the report model, chooses the tab images and colors from
        /// the status string, and seeds the two text fields. It ends by posting the dates to the
        /// view on the main thread.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData");
                BusyCounter++;
                // The pickers show names only, and SaveCommandHandler later maps the chosen names
                // back to ids through the same AppConstants lists.
                Ratings = AppConstants.Ratings.Select(x => x.Name).ToList();
                Visits = AppConstants.Visits.Select(x => x.Name).ToList();
                // Status is compared as an exact string; any value other than the three handled
                // here leaves the images null and keeps the constructor's colors.
                if (_reportInfoModel.ReportInfo.Status == "Complete")
                {
                    ImageOne = "s.png";
                    ImageTwo = "twos.png";
                    ImageThree = "three.png";
                    FirstTabColor = "#86c73b";
                    SecondTabColor = "#23b7e5";
                    ThirdTabColor = "#cdcdcd";
                }
                else if (_reportInfoModel.ReportInfo.Status == "In Progress")
                {
                    ImageOne = "ones.png";
                    ImageTwo = "two.png";
                    ImageThree = "three.png";
                    FirstTabColor = "#23b7e5";
                    SecondTabColor = "#cdcdcd";
                    ThirdTabColor = "#cdcdcd";
                }
                else if (_reportInfoModel.ReportInfo.Status == "Submitted")
                {
                    ImageOne = "s.png";
                    ImageTwo = "s.png";
                    ImageThree = "threes.png";
                    FirstTabColor = "#86c73b";
                    SecondTabColor = "#86c73b";
                    ThirdTabColor = "#23b7e5";
                }

                // Sets _homeName, which SaveCommandHandler later passes to its second refresh.
                Home = _reportInfoModel.ReportInfo.HomeName;
                AreaManager = _reportInfoModel.AreaManager;
                HomeManager = _reportInfoModel.HomeManager;
                Rating = _reportInfoModel.ReportInfo.VisitRating;
                // A null field shows the placeholder and is seeded with a single space, not an
                // empty string. ProcessCompleted tests with IsNullOrWhiteSpace, so a space counts
                // as not filled.
                if (_reportInfoModel.ReportInfo.Observations != null)
                {
                    IsObservationPlaceHolderVisibility = false;
                    IsObservationBeforeEditVisibility = true;
                    ObservationTextBeforeEdit = _reportInfoModel.ReportInfo.Observations;
                    ObservationText = _reportInfoModel.ReportInfo.Observations;
                }
                else
                {
                    IsObservationPlaceHolderVisibility = true;
                    IsObservationBeforeEditVisibility = false;
                    ObservationTextBeforeEdit = " ";
                    ObservationText = " ";
                }
                // Same pattern as the observation text: a stored value is shown as it is, and a
                // null value shows the placeholder with a single-space seed.
                if (_reportInfoModel.ReportInfo.ItemsDiscussed != null)
                {
                    ItemsText = _reportInfoModel.ReportInfo.ItemsDiscussed;
                    ItemsTextBeforeEdit = _reportInfoModel.ReportInfo.ItemsDiscussed;
                    IsItemsPlaceHolderVisibility = false;
                    IsItemsBeforeEditVisibility = true;
                }
                else
                {
                    IsItemsPlaceHolderVisibility = true;
                    IsItemsBeforeEditVisibility = false;
                    ItemsText = " ";
                    ItemsTextBeforeEdit = " ";
                }
                // A null SupportFreq becomes 0 through GetValueOrDefault, so Visit is the name of
                // an entry with Id 0 if one exists, otherwise null.
                Visit = AppConstants.Visits.FirstOrDefault(x => x.Id == _reportInfoModel.ReportInfo.SupportFreq.GetValueOrDefault())?.Name;
                // The callback is posted to the main thread so the view's date controls are set
                // there. It passes the .DateTime of each stored value, or null when the value is
                // absent.
                Device.BeginInvokeOnMainThread(() =>
                {
                    _loadValues(_reportInfoModel.ReportInfo.DateArrived?.DateTime,
                        _reportInfoModel.ReportInfo.DateDeparted?.DateTime);
                });
                BusyCounter--;
                LoggingManager.Exit("InitializeData");
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }
        #endregion

        #region Commands
        /// <summary>
        /// Each command is created once in the constructor and bound to its private handler.
        /// </summary>
        public RelayCommand EditObservationCommand { get; set; }
        public RelayCommand EditItemsCommand { get; set; }
        public RelayCommand PrintPreviewCommand { get; set; }
        public RelayCommand SendEmailCommand { get; set; }
        public RelayCommand DiscardCommand { get; set; }
        public RelayCommand CreateActionCommand { get; set; }
        #endregion

        #region Properties

        /// <summary>
        /// Every property below stores the new value and raises OnPropertyChanged every time, even
        /// when the value has not changed.
        /// </summary>
        public string Rating
        {
            get
            {
                return _rating;
            }
            set
            {
                _rating = value;
                OnPropertyChanged(nameof(Rating));
            }
        }

        /// <summary>
        /// Holds a display name from Visits; SaveCommandHandler turns it into SupportFreq by
        /// looking up the name.
        /// </summary>
        public string Visit
        {
            get
            {
                return _visit;
            }
            set
            {
                _visit = value;
                OnPropertyChanged(nameof(Visit));
            }
        }

        public string FirstTabColor
        {
            get
            {
                return _firstTabColor;
            }
            set
            {
                _firstTabColor = value;
                OnPropertyChanged(nameof(FirstTabColor));
            }
        }
        public string SecondTabColor
        {
            get
            {
                return _secondTabColor;
            }
            set
            {
                _secondTabColor = value;
                OnPropertyChanged(nameof(SecondTabColor));
            }
        }
        public string ThirdTabColor
        {
            get
            {
                return _thirdTabColor;
            }
            set
            {
                _thirdTabColor = value;
                OnPropertyChanged(nameof(ThirdTabColor));
            }
        }
        public string FirstTabText
        {
            get
            {
                return _firstTabText;
            }
            set
            {
                _firstTabText = value;
                OnPropertyChanged(nameof(FirstTabText));
            }
        }

        public string SecondTabText
        {
            get
            {
                return _secondTabText;
            }
            set
            {
                _secondTabText = value;
                OnPropertyChanged(nameof(SecondTabText));
            }
        }

        public string ThirdTabText
        {
            get
            {
                return _thirdTabText;
            }
            set
            {
                _thirdTabText = value;
                OnPropertyChanged(nameof(ThirdTabText));
            }
        }

        public string AreaManager
        {
            get
            {
                return _areaManager;
            }
            set
            {
                _areaManager = value;
                OnPropertyChanged(nameof(AreaManager));
            }
        }

        public string HomeManager
        {
            get
            {
                return _homeManager;
            }
            set
            {
                _homeManager = value;
                OnPropertyChanged(nameof(HomeManager));
            }
        }

        /// <summary>
        /// Backed by _homeName, which SaveCommandHandler also reads directly.
        /// </summary>
        public string Home
        {
            get
            {
                return _homeName;
            }
            set
            {
                _homeName = value;
                OnPropertyChanged(nameof(Home));
            }
        }

        public string ImageOne
        {
            get
            {
                return _imageOne;
            }
            set
            {
                _imageOne = value;
                OnPropertyChanged(nameof(ImageOne));
            }
        }

        public string ImageTwo
        {
            get
            {
                return _imageTwo;
            }
            set
            {
                _imageTwo = value;
                OnPropertyChanged(nameof(ImageTwo));
            }
        }

        public string ImageThree
        {
            get
            {
                return _imageThree;
            }
            set
            {
                _imageThree = value;
                OnPropertyChanged(nameof(ImageThree));
            }
        }

        /// <summary>
        /// The text sent to the rich editor and saved as Observations; InitializeData seeds it with
        /// a space when the report has none.
        /// </summary>
        public string ObservationText
        {
            get
            {
                return _observationText;
            }
            set
            {
                _observationText = value;
                OnPropertyChanged(nameof(ObservationText));
            }
        }

        /// <summary>
        /// The text sent to the rich editor and saved as ItemsDiscussed; it gets the same
        /// single-space seed as ObservationText.
        /// </summary>
        public string ItemsText
        {
            get
            {
                return _itemsText;
            }
            set
            {
                _itemsText = value;
                OnPropertyChanged(nameof(ItemsText));
            }
        }
        public string ObservationTextBeforeEdit
        {
            get
            {
                return _observationTextBeforeEdit;
            }
            set
            {
                _observationTextBeforeEdit = value;
                OnPropertyChanged(nameof(ObservationTextBeforeEdit));
            }
        }

        public string ItemsTextBeforeEdit
        {
            get
            {
                return _itemsTextBeforeEdit;
            }
            set
            {
                _itemsTextBeforeEdit = value;
                OnPropertyChanged(nameof(ItemsTextBeforeEdit));
            }
        }

        public bool IsItemsBeforeEditVisibility
        {
            get
            {
                return _isItemsBeforeEditVisibility;
            }
            set
            {
                _isItemsBeforeEditVisibility = value;
                OnPropertyChanged(nameof(IsItemsBeforeEditVisibility));
            }
        }
        public bool IsItemsPlaceHolderVisibility
        {
            get
            {
                return _isItemsPlaceHolderVisibility;
            }
            set
            {
                _isItemsPlaceHolderVisibility = value;
                OnPropertyChanged(nameof(IsItemsPlaceHolderVisibility));
            }
        }
        public bool IsObservationPlaceHolderVisibility
        {
            get
            {
                return _isObservationPlaceHolderVisibility;
            }
            set
            {
                _isObservationPlaceHolderVisibility = value;
                OnPropertyChanged(nameof(IsObservationPlaceHolderVisibility));
            }
        }
        public bool IsObservationBeforeEditVisibility
        {
            get
            {
                return _isObservationBeforeEditVisibility;
            }
            set
            {
                _isObservationBeforeEditVisibility = value;
                OnPropertyChanged(nameof(IsObservationBeforeEditVisibility));
            }
        }

        public bool ItemsMessageVisibility
        {
            get
            {
                return _itemsMessageVisibility;
            }
            set
            {
                _itemsMessageVisibility = value;
                OnPropertyChanged(nameof(ItemsMessageVisibility));
            }
        }

        /// <summary>
        /// Null is allowed here, but in this class it only ever receives true or false.
        /// </summary>
        public bool? IsSendEmailVisibility
        {
            get
            {
                return _isSendEmailVisibility;
            }
            set
            {
                _isSendEmailVisibility = value;
                OnPropertyChanged(nameof(IsSendEmailVisibility));
            }
        }
        public bool ItemsDescriptionVisibility
        {
            get
            {
                return _itemsDescriptionVisibility;
            }
            set
            {
                _itemsDescriptionVisibility = value;
                OnPropertyChanged(nameof(ItemsDescriptionVisibility));
            }
        }
        public bool ObservationMessageVisibility
        {
            get
            {
                return _observationMessageVisibility;
            }
            set
            {
                _observationMessageVisibility = value;
                OnPropertyChanged(nameof(ObservationMessageVisibility));
            }
        }

        public bool ObservationDescriptionVisibility
        {
            get
            {
                return _observationDescriptionVisibility;
            }
            set
            {
                _observationDescriptionVisibility = value;
                OnPropertyChanged(nameof(ObservationDescriptionVisibility));
            }
        }

        public List<string> Ratings
        {
            get
            {
                return _ratings;
            }
            set
            {
                _ratings = value;
                OnPropertyChanged(nameof(Ratings));
            }
        }

        public List<string> Visits
        {
            get
            {
                return _visits;
            }
            set
            {
                _visits = value;
                OnPropertyChanged(nameof(Visits));
            }
        }

        /// <summary>
        /// This class never assigns DateArrived or DateDeparted; SaveCommandHandler,
        /// ProcessCompleted and SendEmailCommandHandler read whatever value has been set on them
        /// from outside.
        /// </summary>
        public DateTime? DateArrived
        {
            get
            {
                return _dateArrived;
            }
            set
            {
                _dateArrived = value;
                OnPropertyChanged(nameof(DateArrived));
            }
        }

        public DateTime? DateDeparted
        {
            get
            {
                return _dateDeparted;
            }
            set
            {
                _dateDeparted = value;
                OnPropertyChanged(nameof(DateDeparted));
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Returns true only when both dates, both texts, Visit and Rating are all non-blank. On
        /// success it also switches the tab images and colors to the same completed layout
        /// InitializeData uses for "Complete"; on failure it changes nothing.
        /// </summary>
        private bool ProcessCompleted()
        {
            try
            {
                LoggingManager.Enter("ProcessCompleted");
                // A null DateTime? turns into an empty string through ToString, so an unset date
                // fails this test, while any set date becomes non-empty text and passes.
                if (!string.IsNullOrWhiteSpace(DateArrived.ToString()))
                {
                    if (!string.IsNullOrWhiteSpace(DateDeparted.ToString()))
                    {
                        // This check uses IsNullOrWhiteSpace, so the single-space default from
                        // InitializeData counts as not filled.
                        if (!string.IsNullOrWhiteSpace(ObservationText))
                        {
                            if (!string.IsNullOrWhiteSpace(ItemsText))
                            {
                                if (!string.IsNullOrWhiteSpace(Visit))
                                {
                                    if (!string.IsNullOrWhiteSpace(Rating))
                                    {
                                        // Only the success path touches the tab visuals, so an
                                        // incomplete report keeps its current images and colors.
                                        ImageOne = "s.png";
                                        ImageTwo = "twos.png";
                                        ImageThree = "three.png";
                                        FirstTabColor = "#86c73b";
                                        SecondTabColor = "#23b7e5";
                                        ThirdTabColor = "#cdcdcd";
                                        LoggingManager.Exit("ProcessCompleted");
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                LoggingManager.Exit("ProcessCompleted");
                return false;
            }
            catch (Exception ex)
            {
                // Any exception is logged and treated as not complete.
                LoggingManager.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order: both dates set, network available, local report no longer
        /// new, then user confirmation. Only after all of these does it request the email, save
        /// with the email flag set, and replace this page with the submitted view.
        /// </summary>
        private async void SendEmailCommandHandler()
        {
            try
            {
                LoggingManager.Enter("SendEmailCommandHandler");
                // Uses the same ToString test as ProcessCompleted, so only null dates count as
                // empty here.
                if (!string.IsNullOrWhiteSpace(DateArrived.ToString()) && !string.IsNullOrWhiteSpace(DateDeparted.ToString()))
                {
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        await Helper.InformUser("You cannot send Email without internet");
                        LoggingManager.Exit("SendEmailCommandHandler");
                        return;
                    }
                    // The report must exist in the local table by Guid; a row still flagged IsNew
                    // has not been synced yet, so the user is told to sync first.
                    var reportEntity = await LocalDatabaseService.Instance.HomeVisitReportTable.Where(x => x.Guid == _reportInfoModel.ReportInfo.Guid).FirstOrDefaultAsync();
                    if (reportEntity.IsNew)
                    {
                        await Helper.InformUser("You have to sync the report to send email");
                        LoggingManager.Exit("SendEmailCommandHandler");
                        return;
                    }
                    if (await Helper.AskUserYesOrNo("Is this report ready to email?", "If you choose to send email, you will no longer be able to edit or discard the report."))
                    {
                        BusyCounter++;
                        // Missing ids fall back to 0 through the null-conditional chain before
                        // being placed into the query string template.
                        await HomeVisitService.Instance.GeneratePdf("api/ManagerHomeVisitReport/SendEmail?homeID={0}&reportId={1}", _reportInfoModel?.ReportInfo?.HomeId ?? 0, _reportInfoModel?.ReportInfo?.Id ?? 0);
                        // The flag must be set before SaveCommandHandler runs, because that method
                        // reads it to stamp the email fields and suppress the toast. The save is
                        // not awaited, so it proceeds alongside the following lines.
                        _isEmailSendTrue = true;
                        SaveCommandHandler();
                        await Helper.InformUser("Submitted");
                        // Fetches the home's reports from the server again and picks the one with
                        // this Id; ConvertToModel needs that lookup to find a match, because it
                        // reads fields from the result.
                        var reportInfo = (await HomeVisitService.Instance.GetReportsByHomeId(_reportInfoModel?.ReportInfo?.HomeId ?? 0)).FirstOrDefault(x => x.Id == _reportInfoModel.ReportInfo.Id);
                        var reportInfoModel = ConvertToModel(reportInfo);
                        // These application-wide flags tell other pages that navigation came from
                        // the completed state.
                        ApplicationContext.IsFromCompletePage = true;
                        ApplicationContext.IsFromInprogressPage = false;
                        // The busy count is lowered before navigating, so the new page does not
                        // open in the busy state.
                        BusyCounter--;
                        await Helper.NavigateToAsync(new HomeVisitSubmittedReportView(reportInfoModel), _navigation);
                        // After the submitted view is pushed, the page just below it, which is
                        // this report page, is removed so going back skips it. For example, a
                        // stack of three pages gives index 1, the page under the new top.
                        Device.BeginInvokeOnMainThread(() =>
                         {
                             var _pages = _navigation.NavigationStack.ToList();
                             _navigation.RemovePage(_pages[_pages.Count - 2]);
                         });
                    }
                    else
                    {
                        await Helper.InformUser("Cancelled");
                    }
                }
                else
                {
                    await Helper.InformUser("Date fields are empty");
                }
                LoggingManager.Exit("SendEmailCommandHandler");
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Preview needs a connection; the PDF viewer receives the home and report ids, with 0 for
        /// either one that is missing.
        /// </summary>
        private async void PrintPreviewCommandHandler()
        {
            try
            {
                LoggingManager.Enter("PrintPreviewCommandHandler");
                if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    await Helper.InformUser("You cannot preview the report without internet.");
                    LoggingManager.Exit("PrintPreviewCommandHandler");
                    return;
                }
                await Helper.NavigateToAsync(new ReportPdfViewer(_reportInfoModel?.ReportInfo?.HomeId ?? 0,
                    _reportInfoModel?.ReportInfo?.Id ?? 0), _navigation);
                LoggingManager.Exit("PrintPreviewCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the rich editor with the current observation text. A cancel changes nothing. A
        /// save with HTML updates both observation properties, shows the text instead of the
        /// placeholder, and starts an unawaited save. A save with null HTML only swaps which
        /// message is shown.
        /// </summary>
        private async void EditObservationCommandHandler()
        {
            try
            {
                LoggingManager.Enter("EditObservationCommandHandler");
                TEditorResponse result =
                await CrossTEditor.Current.ShowTEditor(ObservationText);
                if (result.IsSave)
                {
                    if (result.HTML != null)
                    {
                        ObservationText = result.HTML;
                        // Keeps the read-only copy in step with the edited text.
                        ObservationTextBeforeEdit = ObservationText;
                        IsObservationPlaceHolderVisibility = false;
                        IsObservationBeforeEditVisibility = true;
                        ObservationMessageVisibility = true;
                        ObservationDescriptionVisibility = false;
                        // SaveCommandHandler is async void, so this handler logs its exit without
                        // waiting for the save to finish.
                        SaveCommandHandler();
                    }
                    else
                    {
                        ObservationMessageVisibility = false;
                        ObservationDescriptionVisibility = true;

                    }
                }
                LoggingManager.Exit("EditObservationCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Mirrors EditObservationCommandHandler for the items-discussed text, including the
        /// unawaited save after an edit is saved with HTML.
        /// </summary>
        private async void EditItemsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("EditItemsCommandHandler");
                TEditorResponse result =
                await CrossTEditor.Current.ShowTEditor(ItemsText);
                if (result.IsSave)
                {
                    if (result.HTML != null)
                    {
                        ItemsText = result.HTML;
                        IsItemsPlaceHolderVisibility = false;
                        IsItemsBeforeEditVisibility = true;
                        ItemsTextBeforeEdit = ItemsText;
                        ItemsMessageVisibility = true;
                        ItemsDescriptionVisibility = false;
                        SaveCommandHandler();
                    }
                    else
                    {
                        ItemsMessageVisibility = false;
                        ItemsDescriptionVisibility = true;
                    }
                }
                LoggingManager.Exit("EditItemsCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Asks for confirmation first. Offline, only a report still flagged IsNew in the local
        /// table can be discarded, by deleting that row and popping this page. Online, the report
        /// is deleted on the server by Id, the discard flag is set, the list is refreshed and the
        /// page is popped. Each path lowers BusyCounter once.
        /// </summary>
        private async void DiscardCommandHandler()
        {
            try
            {
                LoggingManager.Enter("DiscardCommandHandler");
                if (await Helper.AskUserYesOrNo("Discard manager report?", "If you choose to discard this report, report will be deleted."))
                {
                    BusyCounter++;
                    if (!NetworkConnectionIdentifier.NetworkConnectionStatus())
                    {
                        var enitity = await LocalDatabaseService.Instance.HomeVisitReportTable.Where(x => x.Guid == _reportInfoModel.ReportInfo.Guid).FirstOrDefaultAsync();
                        // A report missing from the local table, or already synced, cannot be
                        // removed without the server, so the user is told instead.
                        if (enitity != null && enitity.IsNew)
                        {
                            await LocalDatabaseService.Instance.SqlLiteAsyncConnection.DeleteAsync(enitity);
                            await Helper.PopNItems(1, _navigation);
                        }
                        else
                        {
                            await Helper.InformUser("You cannot discard the selected report without internet");
                        }
                        BusyCounter--;
                        LoggingManager.Exit("DiscardCommandHandler");
                        return;
                    }
                    // The online path calls the server delete only and does not touch the local
                    // table.
                    await HomeVisitService.Instance.DeleteReport("api/ManagerHomeVisitReport/Delete?id={0}", _reportInfoModel.ReportInfo.Id);
                    ApplicationContext.IsFromDiscardPage = true;
                    await _refreshReports(_reportInfoModel.ReportInfo.HomeName);
                    await Helper.PopNItems(1, _navigation);
                    BusyCounter--;
                    LoggingManager.Exit("DiscardCommandHandler");
                }
            }
            catch (Exception ex)
            {
                BusyCounter--;
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Opens the actions page with the same report model this page uses.
        /// </summary>
        private async void CreateActionCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CreateActionCommandHandler");
                await Helper.NavigateToAsync(new ActionsView(_reportInfoModel), _navigation);
                LoggingManager.Exit("CreateActionCommandHandler");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Shows a short success notification scheduled one second ahead; any failure is logged,
        /// and the save that called it is unaffected.
        /// </summary>
        private async Task ShowToaster()
        {
            try
            {
                LoggingManager.Enter("ShowToaster");
                await DependencyService.Get<IToastNotificator>().Notify(new NotificationOptions()
                {
                    Title = "Success",
                    Description = "Home Visit Report Updated !",
                    DelayUntil = DateTime.Now.AddSeconds(1)
                });
                LoggingManager.Exit("ShowToaster");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        /// <summary>
        /// Wraps a server report into the model the submitted view expects. ReportDate uses the
        /// departure date formatted as two-digit day, short month name and four-digit year, or "Not
        /// set" when DateDeparted is null. The reportInfo must be non-null because its name fields
        /// are read directly.
        /// </summary>
        private ReportInfoModel ConvertToModel(ManagerHomeVisitReportInfoDto reportInfo)
        {
            return new ReportInfoModel
            {
                ReportInfo = reportInfo,
                AreaManager = reportInfo.AreaManagerName,
                HomeManager = reportInfo.HomeManagerName,
                ReportDate = reportInfo.DateDeparted?.Date.ToString("dd-MMM-yyyy") ?? "Not set",
                Status = reportInfo.Status,
                RightArrow = ">"
            };
        }
        #endregion
    }
}
