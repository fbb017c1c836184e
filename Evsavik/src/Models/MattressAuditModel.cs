namespace Evsavik.Models
{
    /// <summary>
    /// A room row of the mattress audit list: room number, mattress type and audit status.
    /// </summary>
    public class MattressAuditModel
    {
        #region Properties
        public string RoomNumber { get; set; }
        public string MattressType { get; set; }
        public string AuditStatus { get; set; }
        #endregion
    }
}
