/*
 * Employee grade lookup keyed by Id, with optional grade type and manager role links and a
 * home-based flag.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class EmployeeGradeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Grade { get; set; }
        public int? GradeTypeFk { get; set; }
        public int? ManagerRoleId { get; set; }
        public bool IsHomeBased { get; set; }
    }
}
