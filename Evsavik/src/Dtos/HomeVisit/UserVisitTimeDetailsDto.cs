using System;

namespace Evsavik.Dtos.HomeVisit
{
    /// <summary>
    /// Check-in and check-out time of a user at a home, sent to and read from the home visit service.
    /// </summary>
    public class UserVisitTimeDetailsDto
    {
        public int UserId { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public DateTime? CheckInTime { get; set; }
        public DateTime? CheckOutTime { get; set; }
    }
}
