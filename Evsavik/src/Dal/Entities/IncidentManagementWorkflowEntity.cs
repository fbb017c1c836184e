/*
 * Stores one workflow step of a form locally, keyed by the string WorkflowGuid, with the integer
 * Id held as a plain column.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class IncidentManagementWorkflowEntity
    {
        [PrimaryKey]
        public string WorkflowGuid { get; set; }
        public string FormIdGuid { get; set; }
        public int CreatedById { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        public string FormName { get; set; }
        /// <summary>
        /// PersonId is nullable, unlike StateId and CreatedById, so a step can be stored with no
        /// person.
        /// </summary>
        public int? PersonId { get; set; }
        public int StateId { get; set; }
        public bool IsNewWorkFlow { get; set; }
        public int Id { get; set; }
        public int FormId { get; set; }
        public string Comment { get; set; }
    }
}
