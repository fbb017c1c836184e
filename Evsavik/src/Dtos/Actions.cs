/*
 * Models one action in an action plan: its title, description, dates, flag state and
 * update-request times. It links to a category, priority, state, status, owner, responsible
 * employee, creator, home and KLOE. Most links come as a nullable foreign-key id beside a
 * navigation object. An action can point to an audit, a question or a home visit report either by
 * numeric id or by a string guid. ActionsRelatedKloes joins an action to one KLOE and its section,
 * and also carries the KLOE name as text.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class Actions
    {
        public string ActionDescription { get; set; }
        public string ActionIdView { get; set; }
        public List<ActionsRelatedKloes> ActionsRelatedKloes { get; set; }
        public string ActionTitle { get; set; }
        public int? AuditInstanceId { get; set; }
        public virtual ActionCategory Category { get; set; }
        public int? CategoryFk { get; set; }
        /// <summary>
        /// Stored as a double, and no range is enforced here.
        /// </summary>
        public double CompletedPercent { get; set; }
        public ICollection<AuditAction> ConnectedAudits { get; set; }
        public virtual Employee CreatedBy { get; set; }
        public int? CreatedByFk { get; set; }
        public DateTime? DateDue { get; set; }
        public int? EmployeeFk { get; set; }
        public DateTime? EndDate { get; set; }
        public int? ExternalReportId { get; set; }
        /// <summary>
        /// The first, second and third update-request times are separate nullable fields, and
        /// LastUpdateRequest is kept apart from them.
        /// </summary>
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public virtual Home Home { get; set; }
        public int? HomeId { get; set; }
        public int Id { get; set; }
        public bool IsArchived { get; set; }
        public virtual AuditSection KLOE { get; set; }
        public int? KLOEFK { get; set; }
        public virtual IEnumerable<AuditAction> KLOERelations { get; set; }
        public DateTime? LastUpdateRequest { get; set; }
        public int? ManagerHomeVisitReport_Id { get; set; }
        public virtual Employee Owner { get; set; }
        public int? OwnerFK { get; set; }
        /// <summary>
        /// Text form of the owner, held beside Owner and OwnerFK.
        /// </summary>
        public string OwnerString { get; set; }
        public virtual ActionPriority Priority { get; set; }
        public int? PriorityFK { get; set; }
        public int? QuestionInstanceId { get; set; }
        /// <summary>
        /// Text form of the related KLOEs, held beside the ActionsRelatedKloes list and
        /// KLOERelations.
        /// </summary>
        public string RelatedKloes { get; set; }
        public virtual Employee Responsable { get; set; }
        public string ResponsibleString { get; set; }
        public DateTime? SecondUpdateRequest { get; set; }
        public DateTime? StartDate { get; set; }
        public virtual ActionState State { get; set; }
        public int? StateFk { get; set; }
        public virtual ActionStatus Status { get; set; }
        public int? StatusFk { get; set; }
        public DateTime? ThirdUpdateRequest { get; set; }
        public virtual IEnumerable<ActionTimeline> Timeline { get; set; }

        public int? LevelId { get; set; }

        /// <summary>
        /// Tip fields: the tip text, when it was added, and the id and name of the employee who
        /// added it.
        /// </summary>
        public string ActionTipComment { get; set; }
        public DateTime? TipAddedDate { get; set; }
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }

        /// <summary>
        /// String guids for the linked new report, home visit report, audit and question, held
        /// beside the numeric ids.
        /// </summary>
        public string NewReportGuid { get; set; }
        public string HomeVisitReportGuid { get; set; }
        public string AuditInstanceGuid { get; set; }
        public string QuestionInstanceGuid { get; set; }

        //Action Plans Have Changed Document 2023
        public string LessonsLearnt { get; set; }
        public bool IsCqcBreach { get; set; }
        public int? SectionId { get; set; }
        public string ValidatedComment { get; set; }

        //Action Plan New Concept 2023
        public string Outcomes { get; set; }
        public int? RiskLevelImpactDescriptorId { get; set; }
        public int? RiskLevelLikelihoodId { get; set; }
    }

    public class ActionsRelatedKloes
    {
        public virtual Actions Action { get; set; }
        public int ActionId { get; set; }
        public int Id { get; set; }
        public virtual AuditKLOE Kloe { get; set; }
        public string kloeName { get; set; }
        public int KloeId { get; set; }
        public virtual AuditSection Section { get; set; }
        public int SectionId { get; set; }
    }
}
