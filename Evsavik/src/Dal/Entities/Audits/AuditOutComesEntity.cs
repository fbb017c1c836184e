/*
 * Outcome definition keyed by a text Guid. It holds the numeric Id, a display colour, and flags
 * saying whether the outcome demands an action or an audit.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditOutComesEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public bool DemandsAction { get; set; }
        public bool DemandsAudit { get; set; }
        public string Description { get; set; }
        public string HexColor { get; set; }
        public int Id { get; set; }
        public bool InitialState { get; set; }
        public string Name { get; set; }
        public string PDFClassName { get; set; }
    }
}
