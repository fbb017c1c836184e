/*
 * Carries one audit instance's full state: type, home, status, outcome, state, creator and
 * auditor, the audited employee or resident, dates, and two separate question lists. Flags such as
 * RequiresEmployee, RequiresResident and RequiresDate sit next to the nullable values they relate
 * to, but the class enforces nothing between them.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Models
{
    public class AuditInstanceDetailsModel
    {
        #region Properties
        public DateTime? AuditDate { get; set; }
        public int? AuditedByEmployeeId { get; set; }
        public string AuditFunctionalityTypeDescription { get; set; }
        public string AuditInstanceRatingComment { get; set; }
        public int AuditInstanceStatusId { get; set; }
        public string AuditInstanceStatusName { get; set; }
        public int? AuditOutcomeStatusId { get; set; }
        public string AuditOutcomeStatusName { get; set; }
        public List<QuestionModel> CarePlanQuestions { get; set; }
        public string CreatedBy { get; set; }
        public int CreatedByEmployeeId { get; set; }
        /// <summary>
        /// Non-nullable, so an unassigned CreatedDate is DateTime.MinValue, whereas SubmittedDate
        /// and AuditDate use null for absent.
        /// </summary>
        public DateTime CreatedDate { get; set; }
        public string EmployeeFullName { get; set; }
        public int? EmployeeId { get; set; }
        public string Frequency { get; set; }
        public int GenericAuditTypeId { get; set; }
        public string GenericAuditTypeName { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool IsEditable { get; set; }
        public string PdfType { get; set; }
        /// <summary>
        /// Questions and CarePlanQuestions are separate lists. Neither is initialised here, so
        /// either is null until assigned.
        /// </summary>
        public List<QuestionModel> Questions { get; set; }
        public bool RequiresEmployee { get; set; }
        public bool RequiresResident { get; set; }
        public int? ResidentId { get; set; }
        public int? StateId { get; set; }
        public string StateKey { get; set; }
        public string StateName { get; set; }
        public DateTime? SubmittedDate { get; set; }
        public int AnswerSetId { get; set; }
        /// <summary>
        /// Role ids are kept as a single string that this class does not split or parse.
        /// </summary>
        public string RoleIds { get; set; }
        public bool IsAccessible { get; set; }
        public bool IsDisabled { get; set; }
        public string AuditInstanceGuid { get; set; }
        public bool? IsNewEmployee { get; set; }
        public string AuditMonth { get; set; }
        public bool RequiresDate { get; set; }
        /// <summary>
        /// Both bounds of the audit period are optional, and no order between them is checked.
        /// </summary>
        public DateTime? AuditFromDate { get; set; }
        public DateTime? AuditToDate { get; set; }
        #endregion
    }
}
