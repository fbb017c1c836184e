using System.Collections.Generic;
using Evsavik.Dtos;
using Evsavik.Dtos.Audits;

namespace Evsavik.Models.Audit
{
    /// <summary>
    /// Group for the mock inspection's grouped list of tagged questions: the instance is the list
    /// of one section's tags, and the fields beside it are copied from the tags added to it.
    /// </summary>
    public class GroupedAuditTag : List<AuditTag>
    {
        public int Id { get; set; }
        public int QuestionId { get; set; }
        public string TagQuestion { get; set; }
        public int StatusId { get; set; }
        public int StatusWeight { get; set; }
        public int AuditId { get; set; }
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public int KLOEId { get; set; }
        public List<AuditTagAnswer> PossibleAnswers { get; set; }
    }
}
