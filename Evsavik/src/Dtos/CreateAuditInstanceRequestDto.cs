/*
 * Carries the values for creating an audit instance; only RoomId is nullable, so an omitted room
 * stays null while an omitted int reads as 0.
 */
using Evsavik.Dtos.Audits;

namespace Evsavik.Dtos
{
    public class CreateAuditInstanceRequestDto
    {
        public int Id { get; set; }

        public int HomeId { get; set; }
        public int CreatedByEmployeeId { get; set; }
        public int GenericAuditTypeId { get; set; }
        public int? RoomId { get; set; }
        public AuditHomeFrequency AuditHomeFrequency { get; set; }
    }
}
