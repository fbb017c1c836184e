/*
 * Describes one room's setup: its number, bed count, setup id and mattress, with the mattress
 * audit status held both as text and as a key. A room is identified by both a numeric RoomId and a
 * RoomGuid string.
 */
namespace Evsavik.Dtos.Audits
{
    public class RoomDetailsDto
    {
        public int RoomId { get; set; }
        public int RoomNumber { get; set; }
        public int NumberOfBeds { get; set; }
        public int MattressTypeId { get; set; }
        public int RoomSetupId { get; set; }
        public string MattressName { get; set; }
        public string MattressDescription { get; set; }
        public string MattressAuditStatus { get; set; }
        public string MattressAuditStatusKey { get; set; }
        public bool? IsActive { get; set; }
        public string RoomGuid { get; set; }
        public bool IsCreatedLocally { get; set; }
    }
}
