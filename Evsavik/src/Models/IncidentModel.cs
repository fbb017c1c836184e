using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Xamarin.Forms;

namespace Evsavik.Models
{
    /// <summary>
    /// One row of the accident/incident board: the service user and home it concerns, display
    /// texts and colours, the tab it belongs to and the report it was built from (only the DTO
    /// of that tab is set).
    /// </summary>
    public class IncidentModel
    {
        #region Service user
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string UniqueIdentifier { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public int? HouseholdId { get; set; }
        public string HouseholdName { get; set; }
        public string Description { get; set; }
        public string RoomNumber { get; set; }
        public bool IsArchived { get; set; }
        public string Years { get; set; }
        public string DateOfBirth { get; set; }
        public string BeganDate { get; set; }
        #endregion

        #region Incident
        public string IdGuid { get; set; }
        public int CauseId { get; set; }
        public string Cause { get; set; }
        public string DateOfIncident { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedByWithDate { get; set; }
        public Color StatusColor { get; set; }
        public Color BackgroundColor { get; set; }
        public IncidentDashboardEnum IncidentDashboardEnum { get; set; }
        public IncidentAccidentDto IncidentAccidentDto { get; set; }
        public AdmissionToHospital AdmissionToHospitalDto { get; set; }
        public SeriousIncident SeriousIncidentAccidentDto { get; set; }
        #endregion
    }
}
