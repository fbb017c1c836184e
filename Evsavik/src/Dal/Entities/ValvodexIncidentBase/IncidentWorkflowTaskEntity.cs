/*
 * sqlite-net row for a workflow task, keyed by integer Id; CreatedAt is a DateTime, so it carries
 * no offset.
 */
using System;
using SQLite;
namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class IncidentWorkflowTaskEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public bool IsActive { get; set; }
        public DateTime CreatedAt { get; set; }
        public int CreatedById { get; set; }
    }
}
