/*
 * sqlite-net row linking one employee to an incident permission at one home by integer Ids, with
 * an active flag and creation audit fields.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class IncidentUserPermissionEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public int IncidentPermissionId { get; set; }
        public int EmployeeId { get; set; }
        public int HomeId { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public int CreatedById { get; set; }
    }
}
