/*
 * Stores one incident locally in SQLite as a list row. Each row is keyed by a string guid, not by
 * the integer Id. It holds the current workflow step and the previous one side by side, along with
 * copies of the service user, household and home names, the next action's title and due date, and
 * counts of related notifications and rows.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class IncidentManagementDetailsEntity
    {
        /// <summary>
        /// sqlite-net makes this guid the table's primary key, so a second row with the same guid
        /// cannot be inserted alongside the first. Id is an ordinary column with no key constraint.
        /// </summary>
        [PrimaryKey]
        public string IncidementManagementGuid { get; set; }
        public int Id { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        public bool? IsRegulatoryNotificationRequireToSent { get; set; }
        public int WorkflowId { get; set; }
        public string WorkflowPersonName { get; set; }
        public string LevelOfIncident { get; set; }
        public int? ServiceUserId { get; set; }
        public int? WorkflowPersonId { get; set; }
        public int? WorkflowStateId { get; set; }
        public string WorkflowColor { get; set; }
        public string WorkflowName { get; set; }
        /// <summary>
        /// The Previous* columns mirror the current workflow columns. PreviousWorkflowId, like
        /// WorkflowId, is a non-nullable int, so it reads 0 when never set.
        /// </summary>
        public int PreviousWorkflowId { get; set; }
        public int? PreviousWorkflowPersonId { get; set; }
        public int? PreviousWorkflowStateId { get; set; }
        public string PreviousWorkflowColor { get; set; }
        public string PreviousWorkflowName { get; set; }
        public string PreviousWorkflowPersonName { get; set; }
        public string TypeOfIncident { get; set; }
        public bool? IsServiceUserArchived { get; set; }
        public string ServiceUserName { get; set; }
        public string HomeName { get; set; }
        public string ServiceUserHouseHoldName { get; set; }
        public string ActionTitle { get; set; }
        public DateTime? ActionDueDate { get; set; }
        public string IsRiddorReview { get; set; }
        public int NumberRelatedNotifications { get; set; }
        /// <summary>
        /// TotalRows is stored on every row rather than once per query result.
        /// </summary>
        public int TotalRows { get; set; }
        public string NotificationStatusColor { get; set; }
    }
}
