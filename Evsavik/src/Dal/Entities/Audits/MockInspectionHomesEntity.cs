/*
 * Lists homes with their name, active flag and user id, keyed by the string HomeGuid rather than
 * the int Id.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class MockInspectionHomesEntity
    {
        [PrimaryKey]
        public string HomeGuid { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string Name { get; set; }
        public int UserId { get; set; }
    }
}
