/*
 * Carries one complained-person type: an id and its display text, with no lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class ComplainedPersonTypeDto
    {
        public int Id { get; set; }

        public string PersonType { get; set; }
    }
}
