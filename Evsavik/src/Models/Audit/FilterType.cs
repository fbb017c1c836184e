namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Groups of the audit filter pop-up, as FilterItemsModel.FilterType numbers them: the
    /// category (data source) list is 1, status 2 and period 4.
    /// </summary>
    public enum FilterType
    {
        DataSrc = 1,
        Status = 2,
        Period = 4
    }
}
