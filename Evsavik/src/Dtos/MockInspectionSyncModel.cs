/*
 * Bundles one AuditV2 with its AuditTag list. The list is null until assigned.
 */
using Evsavik.Dtos.Audits;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class MockInspectionSyncModel
    {
        public AuditV2 AuditDetails { get; set; }

        public List<AuditTag> AuditTagsList { get; set; }

    }
}
