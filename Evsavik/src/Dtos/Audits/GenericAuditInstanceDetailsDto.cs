using Evsavik.Common.Enum;
using Evsavik.Dtos;
using Evsavik.Dtos.SelectedPickerItem;
using System.Collections.Generic;

namespace Evsavik.Dtos.Audits
{
    /// <summary>
    /// An audit instance created on the device, before the server knows it.
    /// </summary>
    public class GenericAuditInstanceDetailsDto
    {
        public int AuditInstanceId { get; set; }
        public string AuditInstanceGuid { get; set; }
        /// <summary>
        /// AuditTypeId and AuditType are held separately, and nothing here keeps them in step.
        /// </summary>
        public int AuditTypeId { get; set; }
        public AuditType AuditType { get; set; }
        public string AuditTypeShort { get; set; }
        public List<GenericAuditTypeParameterDto> AuditTypeParameterList { get; set; }
        public string Comment { get; set; }
        /// <summary>
        /// Plain ints, so an unset id reads as 0, not null.
        /// </summary>
        public int StateId { get; set; }
        public int StatusId { get; set; }
        public int AuditPendingFk { get; set; }
        public int QuestionPageToBeContinued { get; set; }
        /// <summary>
        /// A string, not a DateTime, as on GenericAuditInstanceResponseDto.
        /// </summary>
        public string CreatedDate { get; set; }
        public int EmployeeId { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public string RegionName { get; set; }
        public SelectedHomeTypeDto HomeTypeData { get; set; }
        /// <summary>
        /// Spelt FK here but Fk on GenericAuditInstanceResponseDto.
        /// </summary>
        public int HomeClassificationFK { get; set; }
        public string HomeClassificationName { get; set; }
        public string HomeClassificationShort { get; set; }
        public int AuditClassificationType { get; set; }
        public string Domain { get; set; }
        public int DomainId { get; set; }
        public string DomainName { get; set; }
        public int AssessmentId { get; set; }
        public string AssessmentIdView { get; set; }
        public string AssessmentGuid { get; set; }
        public int AssessorId { get; set; }
        public string AssessorsName { get; set; }
        public bool IsAssessmentType { get; set; }
        public bool IsValvodexAudit { get; set; }
        public bool IsValvodexManagementControlsEnabled { get; set; }
        public string ServerIp { get; set; }
        public List<ActionCategory> ActionCategories { get; set; }
        public List<ActionPriority> ActionPriorities { get; set; }
    }
}
