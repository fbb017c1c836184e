/*
 * Describes one row of the incident dashboard list: the incident's identity and date, its current
 * workflow step and the step before it, the linked service user and home, and an action title with
 * its due date. Values are flat display fields rather than nested objects.
 */
using System;

namespace Evsavik.Dtos.IncidentManagement
{  
    public class IncidentDashboardDetails
    {
        public string IncidementManagementGuid { get; set; }

        public int Id { get; set; }

        public DateTimeOffset? DateOfIncident { get; set; }

        public bool? IsRegulatoryNotificationRequireToSent { get; set; }

        public int WorkflowId { get; set; }

        public int? WorkflowPersonId { get; set; }

        public int? WorkflowStateId { get; set; }

        public string WorkflowColor { get; set; }

        public string WorkflowName { get; set; }

        public string WorkflowPersonName { get; set; }



        /// <summary>
        /// Previous* fields mirror the current workflow fields one for one; PreviousWorkflowId,
        /// like WorkflowId, is a plain int and reads 0 when unset.
        /// </summary>
        public int PreviousWorkflowId { get; set; }

        public int? PreviousWorkflowPersonId { get; set; }

        public int? PreviousWorkflowStateId { get; set; }

        public string PreviousWorkflowColor { get; set; }

        public string PreviousWorkflowName { get; set; }

        public string PreviousWorkflowPersonName { get; set; }



        /// <summary>
        /// Level and type arrive here as display text, unlike the int ids on
        /// ValvodexIncidentAccident.
        /// </summary>
        public string LevelOfIncident { get; set; }

        public string TypeOfIncident { get; set; }

        public int? ServiceUserId { get; set; }

        public bool? IsServiceUserArchived { get; set; }

        public string ServiceUserName { get; set; }

        public string HomeName { get; set; }

        public string ServiceUserHouseHoldName { get; set; }

        public string ActionTitle { get; set; }


        /// <summary>
        /// ActionDueDate is a DateTime without offset, unlike DateOfIncident.
        /// </summary>
        public DateTime? ActionDueDate { get; set; }

        public string IsRiddorReview { get; set; }

        public int NumberRelatedNotifications { get; set; }

        /// <summary>
        /// TotalRows is carried on each row rather than on a wrapper object.
        /// </summary>
        public int TotalRows { get; set; }

        public string NotificationStatusColor { get; set; }
    }
}
