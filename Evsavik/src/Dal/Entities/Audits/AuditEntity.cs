/*
 * Audit schedule row for one home and user, keyed by the text AuditTypeGuid. It holds due and
 * completed counts, frequency settings and timing limits.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class AuditEntity
    {
        [PrimaryKey]
        public string AuditTypeGuid { get; set; }
        public int GenericAuditTypeId { get; set; }
        public int Completed { get; set; }
        /// <summary>
        /// DueDate, ParamsFrom and ParamsTo are text, while OpenDeadline and CloseDeadline are
        /// nullable DateTime columns.
        /// </summary>
        public string DueDate { get; set; }
        public int Frequency { get; set; }
        public string FrequencyPer { get; set; }
        public string ParamsFrom { get; set; }
        public string ParamsTo { get; set; }
        public string Title { get; set; }
        public int ToDo { get; set; }
        public int HomeId { get; set; }
        public int UserId { get; set; }
        public bool IsAccessible { get; set; }
        public bool RequiresRoom { get; set; }
        public int? FolderId { get; set; }
        public DateTime? OpenDeadline { get; set; }
        public DateTime? CloseDeadline { get; set; }
        public int? RemainderTime { get; set; }
        public bool IsTimeRestricted { get; set; }
        /// <summary>
        /// CanConduct and CanConductStr are stored separately, and nothing here keeps the text in
        /// step with the bool.
        /// </summary>
        public bool CanConduct { get; set; }
        public string CanConductStr { get; set; }
        public int? FrequencyId { get; set; }
        public string AuditHomeFrequencyString { get; set; }
    }
}
