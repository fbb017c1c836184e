namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    /// <summary>
    /// Workflow state of an incident form.
    /// </summary>
    public class StateDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string LookupKey { get; set; }
        public bool IsActive { get; set; }
        public string Color { get; set; }
    }
}
