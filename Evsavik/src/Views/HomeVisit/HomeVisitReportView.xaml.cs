using Evsavik.Common;
using Evsavik.Controls;
using Evsavik.Controls.DatePickers;
using Evsavik.Helpers;
using Evsavik.Models.HomeVisit;
using Evsavik.ViewModel.HomeVisit;
using Plugin.Connectivity;
using System;
using System.CodeDom.Compiler;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evsavik.Views.HomeVisit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeVisitReportView : ContentPage
    {
        private readonly HomeVisitReportViewModel _homeVisitReportViewModel;

        private ReportInfoModel _reportInfoModel;
        private Func<string, System.Threading.Tasks.Task> _refreshReports;
        private DateTime _dateArrived;
        private DateTime _dateDeparted;
        private string _visit;
        private string _rating;
        public HomeVisitReportView(ReportInfoModel reportInfo, Func<string, System.Threading.Tasks.Task> refreshReports)
        {
            LoggingManager.Enter("HomeVisitReportView-Constructor", "HomeVisitReportView");

            InitializeComponent();

            this._reportInfoModel = reportInfo;
            this._refreshReports = refreshReports;

            _visit = AppConstants.Visits.FirstOrDefault(x => x.Id == _reportInfoModel.ReportInfo.SupportFreq.GetValueOrDefault())?.Name;
            _rating = _reportInfoModel.ReportInfo.VisitRating;

            _homeVisitReportViewModel = new HomeVisitReportViewModel(reportInfo, LoadValues, refreshReports, Navigation);
            this.BindingContext = _homeVisitReportViewModel;

            DateArrivedPicker.HomeVisitReportView = this;
            DateDepartedPicker.HomeVisitReportView = this;

            LoggingManager.Exit("HomeVisitReportView-Constructor", "HomeVisitReportView");
        }



        private void LoadValues(DateTime? dateArrived, DateTime? dateDeparted)
        {
            try
            {
                LoggingManager.Enter("LoadValues", "HomeVisitReportView");
                DateDepartedPicker.IsEnabled = false;
                if (dateArrived != null)
                {
                    _dateArrived = (DateTime)dateArrived;

                    DateArrivedPicker.Date = _dateArrived.Date;

                    _homeVisitReportViewModel.DateArrived = _dateArrived.Date;

                    if (_dateArrived == DateArrivedPicker.MaximumDate)
                    {
                        DateArrivedPicker.Date = _dateArrived.Date;
                    }

                    DateArrivedPicker.PlaceHolder = _dateArrived.Date.ToString("dd-MM-yyyy");
                    DateDepartedPicker.IsEnabled = true;

                    AppConstants.DateDepartedMinimumDate = _dateArrived;
                }

                if (dateDeparted != null)
                {
                    _dateDeparted = (DateTime)dateDeparted;

                    DateDepartedPicker.Date = _dateDeparted.Date.Date;
                    DateDepartedPicker.PlaceHolder = _dateDeparted.Date.ToString("dd-MM-yyyy");
                    _homeVisitReportViewModel.DateDeparted = _dateDeparted.Date;
                }

                LoggingManager.Exit("LoadValues", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        private void DateArrivedSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DateArrivedSelected", "HomeVisitReportView");

                UpdateDateArrived();

                LoggingManager.Exit("DateArrivedSelected", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
        private void DateDepartedSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                LoggingManager.Enter("DateDepartedSelected", "HomeVisitReportView");

                UpdateDateDeparted();

                LoggingManager.Exit("DateDepartedSelected", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Rating_PropertyChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("Rating_PropertyChanged", "HomeVisitReportView");

                var rating = Rating.SelectedItem;

                if (_homeVisitReportViewModel != null && rating.ToString() != _rating)
                {
                    _homeVisitReportViewModel.SaveCommandHandler();

                    _rating = rating.ToString();
                }

                LoggingManager.Exit("Rating_PropertyChanged", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private async void ExitClicked(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("ExitClicked", "HomeVisitReportView");

                await Navigation.PopAsync(true);

                LoggingManager.Exit("ExitClicked", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        private void Visits_PropertyChanged(object sender, EventArgs e)
        {
            try
            {
                LoggingManager.Enter("Visits_PropertyChanged", "HomeVisitReportView");

                var visit = Visits.SelectedItem;

                if (_homeVisitReportViewModel != null && visit.ToString() != _visit)
                {
                    _homeVisitReportViewModel.SaveCommandHandler();

                    _visit = visit.ToString();
                }

                LoggingManager.Exit("Visits_PropertyChanged", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void UpdateDateDeparted()
        {
            try
            {
                LoggingManager.Enter("UpdateDateDeparted", "HomeVisitReportView");

                var dateToVerify = _dateDeparted.Date;
                var nullableDate = DateDepartedPicker?.Date.Date;

                if (((dateToVerify != nullableDate) || (_reportInfoModel == null)) && _homeVisitReportViewModel != null
                    && !_homeVisitReportViewModel.IsFirstTime)
                {
                    var isChanged = (_homeVisitReportViewModel.DateDeparted != DateDepartedPicker?.Date);
                    if (isChanged)
                    {
                        var dateArrived = DateArrivedPicker.Date;
                        var todayDate = DateTime.Today.Date;
                        if (DateDepartedPicker != null)
                        {
                            var date = DateDepartedPicker.Date;
                            if (date.Date <= todayDate.Date && date.Date >= dateArrived.Date)
                            {
                                _homeVisitReportViewModel.DateDeparted = DateDepartedPicker?.Date;
                                _dateDeparted = DateDepartedPicker.Date;
                                _homeVisitReportViewModel.SaveCommandHandler();
                            }
                        }
                    }
                }

                LoggingManager.Exit("UpdateDateDeparted", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void UpdateDateArrived()
        {
            try
            {
                LoggingManager.Enter("UpdateDateArrived", "HomeVisitReportView");

                var dateToVerify = _dateArrived.Date;

                if (dateToVerify != DateArrivedPicker?.Date.Date)
                {
                    if (DateArrivedPicker?.Date != null && _homeVisitReportViewModel != null
                    && !_homeVisitReportViewModel.IsFirstTime)
                    {
                        var isChanged = (_homeVisitReportViewModel.DateArrived != DateArrivedPicker.Date);
                        if (isChanged)
                        {
                            DateDepartedPicker.IsEnabled = true;

                            _dateArrived = DateArrivedPicker.Date;
                            _homeVisitReportViewModel.DateArrived = DateArrivedPicker.Date;
                            _homeVisitReportViewModel.SaveCommandHandler();
                            AppConstants.DateDepartedMinimumDate = DateArrivedPicker.Date;
                        }
                    }
                }
                LoggingManager.Exit("UpdateDateArrived", "HomeVisitReportView");
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }

        public void ClearDateForDateDeparted()
        {
            try
            {
                DateDepartedPicker.NullableDate = null;
                DateDepartedPicker.PlaceHolder = null;
                DateDepartedPicker.PlaceHolder = "SelectDate";
                DateDepartedPicker.CleanDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        public void ClearDateForDateArrived()
        {
            try
            {
                DateArrivedPicker.NullableDate = null;
                DateArrivedPicker.PlaceHolder = null;
                DateArrivedPicker.PlaceHolder = "SelectDate";
                DateArrivedPicker.CleanDate();
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
