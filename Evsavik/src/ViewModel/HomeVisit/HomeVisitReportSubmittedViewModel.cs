/*
 * Shows a submitted home-visit report as read-only data. The constructor copies names, rating,
 * notes and dates from the given ReportInfoModel into bindable properties, turns the numeric
 * support frequency into a label, wires two commands, and starts loading the PDF reports for the
 * report's Id in the background. Every property setter raises a change notification, so the page
 * refreshes whenever InitializeData or a command replaces a value. The create-updated command asks
 * HomeVisitService for an additional report and then reloads the PDF list. The actions command
 * pushes an ActionsView for the same report.
 */
using Evsavik.Dtos.HomeVisit;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.Services;
using Evsavik.Views.HomeVisit;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using ViewModelBase = Evsavik.ViewModel.Base.ViewModelBase;

namespace Evsavik.ViewModel.HomeVisit
{
    /// <summary>
    /// Binding source for the submitted-report page, and the only holder of the report model and
    /// navigation it was built with.
    /// </summary>
    public class HomeVisitReportSubmittedViewModel : ViewModelBase
    {
        private string _areaManager;
        private string _home;
        private string _homeManager;
        private string _observations;
        private string _itemsDiscussed;
        private string _visitRatingColour;
        private string _visitRating;
        private string _dateCreated;
        private string _supportFrequency;
        private string _visitRatingTextColor;

        private string _dateArrived;
        private string _dateDeparted;

        /// <summary>
        /// Filled by InitializeData and replaced by CreateUpdatedCommandHandler, and it stays null
        /// until the first fetch completes.
        /// </summary>
        private List<PdfReportListDto> _pdfReports;
        private int _totalActions;

        /// <summary>
        /// Pixel height for the PDF list, derived from the number of reports so the list can sit
        /// inside a scrolling page at full size.
        /// </summary>
        private int _listHeight;

        /// <summary>
        /// Supplies every displayed value and the report Id used in each service call, and is
        /// handed unchanged to ActionsView.
        /// </summary>
        private readonly ReportInfoModel _reportInfoModel;
        private readonly INavigation _navigation;
        private bool _isFirstTime;

        public HomeVisitReportSubmittedViewModel(ReportInfoModel reportInfoModel, INavigation navigation)
        {
            LoggingManager.Enter("HomeVisitReportSubmittedViewModel-Constructor");
            IsFirstTime = true;
            _navigation = navigation;
            _reportInfoModel = reportInfoModel;
            AreaManager = _reportInfoModel.AreaManager;
            HomeManager = _reportInfoModel.HomeManager;
            Home = _reportInfoModel.ReportInfo.HomeName;
            VisitRating = _reportInfoModel.ReportInfo.VisitRating;
            VisitRatingColour = _reportInfoModel.ReportInfo.HexColor;
            Observations = _reportInfoModel.ReportInfo.Observations;
            ItemsDiscussed = _reportInfoModel.ReportInfo.ItemsDiscussed;
            // Only the date part is kept, formatted as two-digit day, two-digit month and
            // four-digit year. The null-conditional keeps the property null when no arrival date
            // is set.
            DateArrived = _reportInfoModel.ReportInfo.DateArrived?.Date.ToString("dd-MM-yyyy");
            DateDeparted = _reportInfoModel.ReportInfo.DateDeparted?.Date.ToString("dd-MM-yyyy");
            // Unlike the visit dates, this uses the default ToString, so the text follows the
            // current culture and includes the time of day.
            DateCreated = _reportInfoModel.ReportInfo.EmailSentDate?.ToString();
            // The rating badge text is always white, whatever HexColor the report carries.
            VisitRatingTextColor = "White";

            // Codes 1 to 4 map to Monthly, Weekly, Bi-Monthly and Bi-Weekly. Any other value,
            // including 0 or a negative number, falls through to Quarterly.
            if (_reportInfoModel.ReportInfo.SupportFreq == 1)
            {
                SupportFrequency = "Monthly";
            }
            else if (_reportInfoModel.ReportInfo.SupportFreq == 2)
            {
                SupportFrequency = "Weekly";
            }
            else if (_reportInfoModel.ReportInfo.SupportFreq == 3)
            {
                SupportFrequency = "Bi-Monthly";
            }
            else if (_reportInfoModel.ReportInfo.SupportFreq == 4)
            {
                SupportFrequency = "Bi-Weekly";
            }
            else
            {
                SupportFrequency = "Quarterly";
            }

            // Both handlers are async void, so each one catches and logs its own exceptions rather
            // than letting them escape the command.
            CreateUpdatedCommand = new RelayCommand(CreateUpdatedCommandHandler);
            ActionsCommand = new RelayCommand(ActionsCommandHandler);
            // InitializeData runs on a thread-pool task that is not awaited, so the constructor
            // returns before the PDF list arrives. Until then PdfReports is null and ListHeight is
            // 0.
            Task.Run(InitializeData);
            IsFirstTime = false;

            LoggingManager.Exit("HomeVisitReportSubmittedViewModel-Constructor");
        }

        public RelayCommand CreateUpdatedCommand { get; set; }
        public RelayCommand ActionsCommand { get; set; }

        /// <summary>
        /// Fetches the PDF reports for this report's Id and sizes the list from the result, holding
        /// BusyCounter up for the length of the call.
        /// </summary>
        public override async Task InitializeData()
        {
            try
            {
                LoggingManager.Enter("InitializeData");
                BusyCounter++;
                PdfReports =
                    await HomeVisitService.Instance.GetPdfReportsListByHomeId(_reportInfoModel.ReportInfo.Id); 

                if (PdfReports.Count >= 0 && PdfReports != null)
                {
                    // Each row is allotted 60 units of height, so 4 reports give a height of 240
                    // and an empty list gives 0.
                    ListHeight = PdfReports.Count * 60;
                }

                BusyCounter--;
                LoggingManager.Exit("InitializeData");
            }
            catch (Exception e)
            {
                // On failure PdfReports and ListHeight keep their earlier values, and the busy
                // count is still lowered so the busy indicator does not stay on.
                LoggingManager.Error(e);
                BusyCounter--;
            }
        }

        public bool IsFirstTime
        {
            get => _isFirstTime;
            set
            {
                _isFirstTime = value;
                OnPropertyChanged(nameof(IsFirstTime));
            }
        }
        public string AreaManager
        {
            get => _areaManager;
            set
            {
                _areaManager = value;
                OnPropertyChanged(nameof(AreaManager));
            }
        }

        public string Home
        {
            get => _home;
            set
            {
                _home = value;
                OnPropertyChanged(nameof(Home));
            }
        }

        public string HomeManager
        {
            get => _homeManager;
            set
            {
                _homeManager = value;
                OnPropertyChanged(nameof(HomeManager));
            }
        }

        public string DateArrived
        {
            get => _dateArrived;
            set
            {
                _dateArrived = value;
                OnPropertyChanged(nameof(DateArrived));
            }
        }

        public string DateDeparted
        {
            get => _dateDeparted;
            set
            {
                _dateDeparted = value;
                OnPropertyChanged(nameof(DateDeparted));
            }
        }

        public string Observations
        {
            get => _observations;
            set
            {
                _observations = value;
                OnPropertyChanged(nameof(Observations));
            }
        }

        public string ItemsDiscussed
        {
            get => _itemsDiscussed;
            set
            {
                _itemsDiscussed = value;
                OnPropertyChanged(nameof(ItemsDiscussed));
            }
        }

        public string VisitRatingColour
        {
            get => _visitRatingColour;
            set
            {
                _visitRatingColour = value;
                OnPropertyChanged(nameof(VisitRatingColour));
            }
        }

        public string VisitRating
        {
            get => _visitRating;
            set
            {
                _visitRating = value;
                OnPropertyChanged(nameof(VisitRating));
            }
        }

        public string DateCreated
        {
            get => _dateCreated;
            set
            {
                _dateCreated = value;
                OnPropertyChanged(nameof(DateCreated));
            }
        }

        public int TotalActions
        {
            get => _totalActions;
            set
            {
                _totalActions = value;
                OnPropertyChanged(nameof(TotalActions));
            }
        }

        public string SupportFrequency
        {
            get => _supportFrequency;
            set
            {
                _supportFrequency = value;
                OnPropertyChanged(nameof(SupportFrequency));
            }
        }

        public string VisitRatingTextColor
        {
            get => _visitRatingTextColor;
            set
            {
                _visitRatingTextColor = value;
                OnPropertyChanged(nameof(VisitRatingTextColor));
            }
        }

        public int ListHeight
        {
            get => _listHeight;
            set
            {
                _listHeight = value;
                OnPropertyChanged(nameof(ListHeight));
            }
        }

        public List<PdfReportListDto> PdfReports
        {
            get => _pdfReports;
            set
            {
                _pdfReports = value;
                OnPropertyChanged(nameof(PdfReports));
            }
        }

        /// <summary>
        /// Opens the actions page for the same report model on the stored navigation stack.
        /// </summary>
        private async  void ActionsCommandHandler()
        {
            try
            {
                LoggingManager.Enter("ActionsCommandHandler");
                await Helper.NavigateToAsync(new ActionsView(_reportInfoModel), _navigation);
                LoggingManager.Exit("ActionsCommandHandler");
            }
            catch (Exception e)
            {
                LoggingManager.Error(e);
            }
        }

        private async void CreateUpdatedCommandHandler()
        {
            try
            {
                LoggingManager.Enter("CreateUpdatedCommandHandler");
                BusyCounter++;

                // The additional report is created first, so the reload below already includes the
                // new PDF.
                await HomeVisitService.Instance.CreateAdditionalReport(_reportInfoModel.ReportInfo.Id);

                // The null-conditional avoids a NullReferenceException when the command runs
                // before InitializeData has set the list.
                PdfReports?.Clear();
                PdfReports =
                    await HomeVisitService.Instance.GetPdfReportsListByHomeId(_reportInfoModel.ReportInfo.Id);
                // Uses the same 60-units-per-row rule as InitializeData, so the list grows by 60
                // for each new report.
                ListHeight = PdfReports.Count * 60;

                BusyCounter--;
                LoggingManager.Exit("CreateUpdatedCommandHandler");
            }
            catch (Exception e)
            {
                // The decrement is repeated here because an exception skips the one in the try
                // block, and without it BusyCounter would stay raised.
                BusyCounter--;
                LoggingManager.Error(e);
            }
        }
    }
}
