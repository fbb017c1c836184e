/*
 * Basic room record with number, home, bed count and setup id, but no mattress details.
 */
namespace Evsavik.Dtos.Audits
{
    public class RoomsDto
    {
        public int Id { get; set; }
        public int RoomNumber { get; set; }
        public int HomeId { get; set; }
        public int NumberOfBeds { get; set; }
        public int RoomSetupId { get; set; }
    }
}
