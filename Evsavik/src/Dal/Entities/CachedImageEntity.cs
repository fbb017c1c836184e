/*
 * Cache record linking a home, an audit instance and an optional question instance. No property is
 * marked [PrimaryKey].
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class CachedImageEntity
    {
        /// <summary>
        /// QuestionInstanceId is a nullable Guid, so it may be null.
        /// </summary>
        public Guid? QuestionInstanceId { get; set; }
        public int HomeId { get; set; }
        public Guid AuditInstanceId { get; set; }
        public int ManagerId { get; set; }
        public bool IsoverView { get; set; }
        public bool IsAuditOverview { get; set; }
        public DateTime CreatedDate { get; set; }
    }
}
