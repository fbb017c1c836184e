/*
 * Stores rooms with a number and bed count per home, keyed by Guid so that a room Id can repeat.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class RoomsEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public int RoomNumber { get; set; }
        public int HomeId { get; set; }
        public int NumberOfBeds { get; set; }
    }
}
