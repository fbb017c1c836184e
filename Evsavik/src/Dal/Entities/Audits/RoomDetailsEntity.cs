/*
 * Combines a room, its mattress set-up and the mattress details into one row keyed by Guid, with
 * flags for local creation and local update.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{

    public class RoomDetailsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int RoomId { get; set; }
        /// <summary>
        /// RoomNumber is an int here and in RoomsEntity, but a string in NewResidentEntity and
        /// QuestionInstanceDetailsEntity, so values passing between them need converting.
        /// </summary>
        public int RoomNumber { get; set; }
        public int NumberOfBeds { get; set; }
        public int MattressTypeId { get; set; }
        public string MattressName { get; set; }
        public string MattressDescription { get; set; }
        public string MattressAuditStatus { get; set; }
        public string MattressAuditStatusKey { get; set; }
        public bool? IsActive { get; set; }
        public int HomeId { get; set; }
        /// <summary>
        /// Non-nullable, so an unset start date reads as DateTime.MinValue.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public bool IsUpdatedLocally { get; set; }
        public bool IscreatedLocally { get; set; }
        public int RoomSetUpId { get; set; }
        public int UserId { get; set; }
    }

}
