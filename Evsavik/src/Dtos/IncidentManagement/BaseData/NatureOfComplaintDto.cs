/*
 * Holds one complaint nature as an id and its text, with no lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class NatureOfComplaintDto
    {
        public int Id { get; set; }
        public string NatureOfComplaint { get; set; }
    }
}
