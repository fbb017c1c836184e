/*
 * Detail row for one audit instance, keyed by the text AuditInstanceGuid. It holds the instance's
 * requirements, its linked resident, employee and room, and its status, state, outcome and display
 * settings.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditInstanceDetailsEntity
    {
        [PrimaryKey]
        public string AuditInstanceGuid { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// Each Requires flag is paired with a nullable id (ResidentId, EmployeeId, RoomId). The id
        /// stays NULL until a value is set, whatever the flag says.
        /// </summary>
        public bool RequiresResident { get; set; }
        public int? ResidentId { get; set; }
        public bool RequiresDate { get; set; }
        /// <summary>
        /// AuditFromDate and AuditToDate are text, whereas CreatedDate, UpdatedOn, SubmittedDate
        /// and AuditDate are DateTime columns.
        /// </summary>
        public string AuditFromDate { get; set; }
        public bool RequiresEmployee { get; set; }
        public int? EmployeeId { get; set; }
        public bool RequiresRoom { get; set; }
        public int? RoomId { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public int CreatedByEmployeeId { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string GenericAuditTypeName { get; set; }
        public bool IsActive { get; set; }
        public bool IsEditable { get; set; }
        public string AuditToDate { get; set; }
        public string AuditHomeFrequencyString { get; set; }
        public int AuditInstanceStatusId { get; set; }
        public string AuditInstanceStatusName { get; set; }
        public int? StateId { get; set; }
        public string StateName { get; set; }
        public string StateKey { get; set; }
        public string RoomNumber { get; set; }
        public int? MattressTypeId { get; set; }
        public string MattressTypeName { get; set; }
        public int? RoomSetUpId { get; set; }
        /// <summary>
        /// HideCQCRating is an int, not a bool like ShowKloes and HideRisksOrHazards, so it can
        /// hold values other than 0 and 1.
        /// </summary>
        public int HideCQCRating { get; set; }
        public bool ShowKloes { get; set; }
        public bool HideRisksOrHazards { get; set; }
        public DateTime? UpdatedOn { get; set; }
        /// <summary>
        /// UpdatedOnString is a separate text column beside UpdatedOn, and nothing here keeps the
        /// two in step.
        /// </summary>
        public string UpdatedOnString { get; set; }
        public string Frequency { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public DateTime? AuditDate { get; set; }
        public int? AuditedByEmployeeId { get; set; }
        public int? AuditOutcomeStatusId { get; set; }
        public string AuditOutcomeStatusName { get; set; }
        public string AuditInstanceRatingComment { get; set; }
        public string AuditFunctionalityTypeDescription { get; set; }
        public string PdfType { get; set; }
        public string EmployeeFullName { get; set; }
        /// <summary>
        /// IsNewEmployee is a nullable bool, so it can be true, false or NULL.
        /// </summary>
        public bool? IsNewEmployee { get; set; }
        public string AuditMonth { get; set; }
        public bool IsAccessible { get; set; }
    }
}
