/*
 * Category row tied to an audit instance by AuditInstanceGuid and keyed by its own text Guid.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class CategoriesEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
    }
}
