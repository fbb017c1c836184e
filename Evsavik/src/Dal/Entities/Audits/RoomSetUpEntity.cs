/*
 * Records which mattress type a room uses from a given ValidFrom date, keyed by Guid and linked to
 * the room by both the int RoomId and RoomGuid.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RoomSetUpEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public int RoomId { get; set; }
        public int MattressTypeId { get; set; }
        public DateTime ValidFrom { get; set; }
        public bool IsUpdatedLocally { get; set; }
        public bool IscreatedLocally { get; set; }
        public string RoomGuid { get; set; }
    }

}
