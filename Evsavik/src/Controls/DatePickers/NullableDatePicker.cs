namespace Evsavik.Controls.DatePickers
{
    /// <summary>
    /// Date picker for the visit's arrival date: shows PlaceHolder while no date is chosen and tells the home visit report page when a date is chosen or cleared.
    /// </summary>
    public class NullableDatePicker : NullableDatePickerBase
    {
        public NullableDatePicker()
            : base("dd-MM-yyyy")
        {
        }

        public Views.HomeVisit.HomeVisitReportView HomeVisitReportView { get; set; }

        protected override void OnDateChosen()
        {
            HomeVisitReportView?.UpdateDateArrived();
        }

        protected override void OnDateCleared()
        {
            HomeVisitReportView?.ClearDateForDateArrived();
        }
    }
}
