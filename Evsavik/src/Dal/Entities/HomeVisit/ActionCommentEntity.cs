/*
 * sqlite-net row for an action comment, stored under a locally generated key alongside its own Id
 * and the action it belongs to.
 */
using System;
using SQLite;
namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionCommentEntity
    {
        /// <summary>
        /// sqlite-net assigns this key on insert, so the value set beforehand is not used.
        /// </summary>
        [PrimaryKey]
        [AutoIncrement]
        public int ActionCommentFK { get; set; }
        public string ActionGuid { get; set; }
        public int Id { get; set; }
        public int? ActionFK { get; set; }
        public int? EmployeeFK { get; set; }
        public string Content { get; set; }
        public DateTime? DateTimeCreated { get; set; }

        public DateTimeOffset NewDateTime { get; set; }
        public string EmployeeName { get; set; }
        public bool IsUpdated { get; set; }
        public string CommenttedDateTimeString { get; set; }


    }
}
