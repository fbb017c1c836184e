namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// An incident type offered in the incident board's type filter.
    /// </summary>
    public class IncidentTypesModel
    {
        #region Properties
        public int Id { get; set; }
        public string TypeOfIncident { get; set; }
        public bool Active { get; set; }
        public string LookupKey { get; set; }
        #endregion
    }
}
