/*
 * Records one workflow entry for a form, linking a state, an optional person and a comment with
 * creation details.
 */
using System;

namespace Evsavik.Dtos
{
    public class IncidentManagementWorkflow
    {
        public string Comment { get; set; }
        public DateTimeOffset CreatedAt { get; set; }
        /// <summary>
        /// Each navigation object sits beside its numeric key, and nothing here keeps the two in
        /// step.
        /// </summary>
        public virtual Employee CreatedBy { get; set; }
        public int CreatedById { get; set; }
        public int FormId { get; set; }
        public string FormName { get; set; }
        public int Id { get; set; }
        public virtual Employee Person { get; set; }
        public int? PersonId { get; set; }
        public virtual IncidentManagementState State { get; set; }
        public int StateId { get; set; }
    }
}
