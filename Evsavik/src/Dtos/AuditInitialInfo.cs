using System.Collections.Generic;

namespace Evsavik.Dtos
{
    /// <summary>
    /// Reply of api/NewAudit/GetInitialData for a mock inspection: its sections.
    /// </summary>
    public class AuditInitialInfo
    {
        public List<AuditSection> AuditSections { get; set; }
    }
}
