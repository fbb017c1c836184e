/*
 * Joins a rationale to an audit and a section, and optionally to a KLOE and a prompt. The KLOE and
 * prompt ids are nullable, while the audit, rationale and section ids are required.
 */
namespace Evsavik.Dtos
{
    public class AuditRationaleRelation
    {
        public AuditV2 Audit { get; set; }
        public int AuditId { get; set; }
        public int Id { get; set; }
        public int? KLOEId { get; set; }
        public AuditPrompt Prompt { get; set; }
        public int? PromptId { get; set; }
        public AuditRationale Rationale { get; set; }
        public int RationaleId { get; set; }
        public AuditSection Section { get; set; }
        public int SectionId { get; set; }
    }
}
