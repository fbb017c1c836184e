/*
 * Links a permission identifier to an employee and a home, with an active flag and a creation
 * stamp.
 */
using System;

namespace Evsavik.Dtos
{
    public class IncidentUserPermissionDto
    {
        public int Id { get; set; }

        public int IncidentPermissionId { get; set; }

        public int EmployeeId { get; set; }

        public int HomeId { get; set; }

        public bool IsActive { get; set; }

        public DateTimeOffset CreatedAt { get; set; }

        public int CreatedById { get; set; }
    }
}
