/*
 * sqlite-net row for a home's employee in incident forms: name, identifier, an IsSelected flag,
 * body map and medical attention text, and HomeId. HomeServiceUserEntity has the same columns.
 */
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class HomeEmployeeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string ServiceUserIdentifier { get; set; }
        public bool IsSelected { get; set; }
        public string BodyMapDescription { get; set; }
        public string MedicalAttentionLevel { get; set; }
        public string BodyMapValues { get; set; }
        public string BodyMapNames { get; set; }
        public int HomeId { get; set; }
        
    }
}
