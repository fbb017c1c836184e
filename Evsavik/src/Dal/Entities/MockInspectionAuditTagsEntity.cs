/*
 * Local SQLite row keyed by SectionGuid that keeps one mock inspection section's tags as the
 * single string AuditTagsString, with an IsUpdatedInLocal flag.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class MockInspectionAuditTagsEntity
    {
        [PrimaryKey]
        public Guid SectionGuid { get; set; }
        public Guid AuditGuild { get; set; }
        public int AuditId { get; set; }
        public bool IsUpdatedInLocal { get; set; }
        public int SectionId { get; set; }
        public int HomeId { get; set; }
        public string AuditTagsString { get; set; }
    }
}
