/*
 * Holds one action as a flat record: owner, responsible employee, category, priority, state,
 * status and KLOE each appear as an id next to the names that describe it. Related records are
 * nested: Activities, ConnectedPrompts and ExternalReport. Nothing in this type derives one field
 * from another, so whoever fills it must keep ids, names and dates in step.
 */
using Evsavik.Dtos;
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// One action as the action lists show it, with its owner, responsible employee, category,
    /// priority, status, KLOE and dates.
    /// </summary>
    public class ActionOverviewDto
    {
        /// <summary>
        /// ActionId is the integer id; ActionIdView and ActionGuid are separate strings, each set
        /// on its own.
        /// </summary>
        public int ActionId { get; set; }
        public string ActionIdView { get; set; }
        public string ActionGuid { get; set; }
        public string ActionTitle { get; set; }
        public string ActionDescription { get; set; }
        public string ActionTipComment { get; set; }
        public string ActionOwnerFullName { get; set; }
        /// <summary>
        /// Owner and responsible employee each carry a nullable grade id and a grade name, and
        /// nothing here keeps the name matched to the id.
        /// </summary>
        public int? ActionOwnerGradeId { get; set; }
        public string ActionOwnerGradeName { get; set; }
        public string ActionResponsibleEmpFullName { get; set; }
        public int? ActionResponsibleEmpGradeId { get; set; }
        public string ActionResponsibleEmpGradeName { get; set; }
        /// <summary>
        /// Activities and AdditionalManagerEmails are typed as IEnumerable, so a caller that reads
        /// them more than once should materialise them first.
        /// </summary>
        public IEnumerable<ActionTimeline> Activities { get; set; }
        public IEnumerable<string> AdditionalManagerEmails { get; set; }
        /// <summary>
        /// ArchivedDate is separate from IsArchived; neither is derived from the other.
        /// </summary>
        public DateTime? ArchivedDate { get; set; }
        public string AreaManagerEmail { get; set; }
        public string AreaManagerFullName { get; set; }
        public int? AuditInstanceId { get; set; }
        public int? QuestionInstanceId { get; set; }
        public int? SectionId { get; set; }
        public int? CategoryFk { get; set; }
        public string CategoryDesc { get; set; }
        public string CategoryShort { get; set; }
        public string CategoryIconPath { get; set; }
        /// <summary>
        /// CompletitionPercentage is a non-nullable double, so an action with no value reads 0
        /// rather than null.
        /// </summary>
        public double CompletitionPercentage { get; set; }
        /// <summary>
        /// The items of ConnectedPrompts are AuditActionOverviewDto, which has no members, so they
        /// carry no data.
        /// </summary>
        public ICollection<AuditActionOverviewDto> ConnectedPrompts { get; set; }
        public int? CreatedByFk { get; set; }
        public string CreatedByFullName { get; set; }
        public DateTime? DateDue { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public int? EmployeeFk { get; set; }
        public int? ExternalReportId { get; set; }
        public ExternalReportDto ExternalReport { get; set; }
        /// <summary>
        /// The first, second and third update requests are fixed slots; LastUpdateRequest is its
        /// own field, not computed from them.
        /// </summary>
        public DateTime? FirstUpdateRequest { get; set; }
        public DateTime? SecondUpdateRequest { get; set; }
        public DateTime? ThirdUpdateRequest { get; set; }
        public DateTime? LastUpdateRequest { get; set; }
        /// <summary>
        /// Flagged is nullable, so it has three states: null, false and true. FlagSetDate and
        /// FlagClearedDate are stored beside it without being derived from it.
        /// </summary>
        public bool? Flagged { get; set; }
        public DateTime? FlagSetDate { get; set; }
        public DateTime? FlagClearedDate { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public string HomeManagerEmail { get; set; }
        public string RegionName { get; set; }
        public bool IsArchived { get; set; }
        public bool IsCqcBreach { get; set; }
        public string LessonsLearnt { get; set; }
        public int? LevelId { get; set; }
        public int? KLOEId { get; set; }
        public string KLOEDesc { get; set; }
        public string KLOEIconPath { get; set; }
        /// <summary>
        /// RelatedKloes is a single string held apart from the single nullable KLOEId.
        /// </summary>
        public string RelatedKloes { get; set; }
        public string LoggedUserEmail { get; set; }
        public string LoggedUserFullName { get; set; }
        public string ManagerRoleName { get; set; }
        public int? OwnerFk { get; set; }
        public string OwnerString { get; set; }
        public string ResponsibleString { get; set; }
        public int? PriorityFK { get; set; }
        public string PriorityDesc { get; set; }
        public string PriorityShort { get; set; }
        /// <summary>
        /// State and status are two separate lookups, each with a nullable id, a long description
        /// and a short one.
        /// </summary>
        public int? StateFk { get; set; }
        public string StateDescription { get; set; }
        public string StateDescriptionShort { get; set; }
        public int? StatusFk { get; set; }
        public string StatusDescription { get; set; }
        public string StatusDescriptionShort { get; set; }
        /// <summary>
        /// Risk likelihood and impact are held as ids only, with no description fields here.
        /// </summary>
        public int? RiskLevelLikelihoodId { get; set; }
        public int? RiskLevelImpactDescriptorId { get; set; }
        /// <summary>
        /// The tip's author id, author name and date go with ActionTipComment.
        /// </summary>
        public int? TipAddedByEmployeeId { get; set; }
        public string TipAddedByEmployeeName { get; set; }
        public DateTime? TipAddedDate { get; set; }
    }
}
