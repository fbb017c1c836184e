namespace Evsavik.Controls.DatePickers
{
    /// <summary>
    /// Date picker that shows PlaceHolder while no date is chosen (NullableDate is null) and
    /// tells the required action page when a date is chosen or cleared.
    /// </summary>
    public class MinimumDatePickerControl : NullableDatePickerBase
    {
        public MinimumDatePickerControl()
            : base("d")
        {
        }

        public Views.Audit.RequiredActionView RequiredActionView { get; set; }

        protected override void OnDateChosen()
        {
            RequiredActionView?.UpdateDueDate();
        }

        protected override void OnDateCleared()
        {
            RequiredActionView?.ClearDate();
        }
    }
}
