/*
 * Table mapped with only an integer Id primary key and no other columns.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class EmployeeEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
