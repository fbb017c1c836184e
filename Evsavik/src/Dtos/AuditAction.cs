/*
 * Links an action to a home and to a point in an audit's structure, through a section, a KLOE and
 * a prompt. Each link is a nullable id beside its object.
 */
namespace Evsavik.Dtos
{
    public class AuditAction
    {
        public virtual Actions Action { get; set; }
        public int? ActionId { get; set; }
        public virtual Home Home { get; set; }
        public int? HomeId { get; set; }
        public int Id { get; set; }
        public virtual AuditKLOE KLOE { get; set; }
        public int? KLOEId { get; set; }
        public virtual AuditPrompt Prompt { get; set; }
        public int? PromptId { get; set; }
        public virtual AuditSection Section { get; set; }
        public int? SectionId { get; set; }
    }
}
