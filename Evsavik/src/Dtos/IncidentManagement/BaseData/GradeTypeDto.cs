/*
 * Carries one grade option: id, grade text and lookup key.
 */
namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    public class GradeTypeDto
    {
        public int Id { get; set; }

        public string Grade { get; set; }

        public string LookupKey { get; set; }
    }
}
