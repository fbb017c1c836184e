/*
 * sqlite-net lookup row for a workflow state; the PrimaryKey attribute sits on Id even though
 * Color is declared first.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class WorkFlowStateEntity
    {
        public string Color { get; set; }
        [PrimaryKey]
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public string LookupKey { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
    }
}
