namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// A home (village) offered in the incident board's home picker.
    /// </summary>
    public class HomeListItemModel
    {
        #region Properties
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsActive { get; set; }
        #endregion
    }
}
