using Evsavik.Dtos;
using System.Collections.Generic;

namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// One audit section with the KLOEs an action can be tied to.
    /// </summary>
    public class SectionKloesDto
    {
        public int SectionId { get; set; }
        public string SectionName { get; set; }
        public List<AuditKLOE> Kloes { get; set; }
    }
}
