namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Values of GenericAuditFilterModel.SelectedPeriodFilter: 1 is all periods, then week,
    /// month, quarter and year.
    /// </summary>
    public enum PeriodType
    {
        None = 1,
        This_Week = 2,
        This_Month = 3,
        This_Quarter = 4,
        This_Year = 5
    }
}
