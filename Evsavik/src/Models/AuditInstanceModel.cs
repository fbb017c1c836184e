/*
 * Holds one audit instance as display-ready text, with dates already formatted as strings.
 * SubmittedDateVisibility is set by whoever fills the model rather than derived from
 * SubmittedDate, and AuditInstanceStatusString is kept apart from AuditInstanceStatus.
 */
namespace Evsavik.Models
{
    public class AuditInstanceModel
    {
        #region Public properties
        public string AuditedByFullName { get; set; }
        public int AuditInstanceId { get; set; }
        public string AuditInstanceStatus { get; set; }
        public string AuditName { get; set; }
        public string CreatedDate { get; set; }
        public int GenericAuditTypeId { get; set; }
        public int HomeId { get; set; }
        public string Outcome1 { get; set; }
        public string Outcome2 { get; set; }
        public string Outcome2Description { get; set; }
        public string PdfType { get; set; }
        public string ServiceUserFullName { get; set; }
        public string SubmittedDate { get; set; }
        public string HomeName { get; set; }
        public string AuditInstanceGuid { get; set; }
        #endregion

        #region Visibility
        public bool SubmittedDateVisibility { get; set; }
        #endregion

        public string AuditInstanceStatusString { get; set; }
    }
}
