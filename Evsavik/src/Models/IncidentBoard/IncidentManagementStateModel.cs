namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// A workflow state offered in the incident board's state filter.
    /// </summary>
    public class IncidentManagementStateModel
    {
        #region Properties
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string LookupKey { get; set; }
        public bool IsActive { get; set; }
        public string Color { get; set; }
        #endregion
    }
}
