/*
 * Table whose only column is the integer Id primary key.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditAnswersEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
    }
}
