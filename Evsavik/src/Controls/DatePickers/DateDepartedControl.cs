using Evsavik.Common;
using Evsavik.Helpers;
using System;

namespace Evsavik.Controls.DatePickers
{
    /// <summary>
    /// Date picker for the visit's departure date: like NullableDatePicker, and its earliest date is the arrival date (AppConstants.DateDepartedMinimumDate).
    /// </summary>
    public class DateDepartedControl : NullableDatePickerBase
    {
        public DateDepartedControl()
            : base("dd-MM-yyyy")
        {
        }

        public Views.HomeVisit.HomeVisitReportView HomeVisitReportView { get; set; }

        protected override void OnDateChosen()
        {
            HomeVisitReportView?.UpdateDateDeparted();
        }

        protected override void OnDateCleared()
        {
            HomeVisitReportView?.ClearDateForDateDeparted();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            try
            {
                // The departure date cannot be before the arrival date that the report page keeps.
                if (propertyName == IsFocusedProperty.PropertyName && IsFocused)
                {
                    MinimumDate = AppConstants.DateDepartedMinimumDate;
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }
    }
}
