/*
 * Carries one incident workflow task definition: id, name, unique identifier, active flag, and
 * creation time and creator id.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement.BaseData
{
    using System;

    public class IncidentWorkflowTaskDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string UniqueIdentifier { get; set; }

        public bool IsActive { get; set; }

        public DateTime CreatedAt { get; set; }

        public int CreatedById { get; set; }
    }
}
