namespace Evsavik.Models
{
    /// <summary>
    /// A notification row: its type, who created it and the date as text.
    /// </summary>
    public class NotificationModel
    {
        #region Properties
        public string Type { get; set; }
        public string CreatedBy { get; set; }
        public string Date { get; set; }
        #endregion
    }
}
