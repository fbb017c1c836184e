using System;
using Xamarin.Forms;

namespace Evsavik.Models.IncidentBoard
{
    /// <summary>
    /// One incident form row of the incident board: the dashboard DTO's fields, the date as
    /// text, the home and resident labels, and the colour of the workflow stage.
    /// </summary>
    public class IncidentDashboardDetailsModel
    {
        #region Incident
        public int Id { get; set; }
        public string IncidementManagementGuid { get; set; }
        public DateTimeOffset? DateOfIncident { get; set; }
        public string DateOfIncidentString { get; set; }
        public bool? IsRegulatoryNotificationRequireToSent { get; set; }
        public string LevelOfIncident { get; set; }
        public string TypeOfIncident { get; set; }
        public string IsRiddorReview { get; set; }
        public int NumberRelatedNotifications { get; set; }
        public int TotalRows { get; set; }
        public string NotificationStatusColor { get; set; }
        public string ActionTitle { get; set; }
        public DateTime? ActionDueDate { get; set; }
        #endregion

        #region Workflow
        public int WorkflowId { get; set; }
        public int? WorkflowPersonId { get; set; }
        public int? WorkflowStateId { get; set; }
        /// <summary>
        /// Colour text from the server.
        /// </summary>
        public string WorkflowColor { get; set; }
        /// <summary>
        /// Colour shown for the workflow stage, chosen from WorkflowName.
        /// </summary>
        public Color WorkFlowColor { get; set; }
        public string WorkflowName { get; set; }
        public string WorkflowPersonName { get; set; }
        public int PreviousWorkflowId { get; set; }
        public int? PreviousWorkflowPersonId { get; set; }
        public int? PreviousWorkflowStateId { get; set; }
        public string PreviousWorkflowColor { get; set; }
        public string PreviousWorkflowName { get; set; }
        public string PreviousWorkflowPersonName { get; set; }
        #endregion

        #region Service user
        public int? ServiceUserId { get; set; }
        public bool? IsServiceUserArchived { get; set; }
        public string ServiceUserName { get; set; }
        public string ServiceUserHouseHoldName { get; set; }
        public string HomeName { get; set; }
        public string HomeNameLabel { get; set; }
        public string ServiceuserLabel { get; set; }
        #endregion
    }
}
