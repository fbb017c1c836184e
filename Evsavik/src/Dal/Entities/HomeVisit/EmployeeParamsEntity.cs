/*
 * Employee summary with name, grade and home. Its primary key Id is a nullable int.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class EmployeeParamsEntity
    {
        [PrimaryKey]
        public int? Id { get; set; }
        public string FullName { get; set; }
        public string Grade { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
    }
}
