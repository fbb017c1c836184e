/*
 * Holds one comment on an action: the action and author objects with their nullable keys, the
 * text, the creation time and display strings.
 */
using Evsavik.Dtos;
using System;

namespace Evsavik.Models.HomeVisit
{
    public class ActionCommentModel
    {
        public virtual Actions Action { get; set; } 
        public int? ActionFK { get; set; }
        public string CommentedBy { get; set; }
        public string CommentedTimeDetails { get; set; }
        public string Content { get; set; }
        public DateTime? DateTimeCreated { get; set; }
        public virtual Employee Employee { get; set; } 
        public int? EmployeeFK { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// A non-nullable DateTimeOffset kept apart from DateTimeCreated; nothing here works one
        /// out from the other.
        /// </summary>
        public DateTimeOffset NewDateTime { get; set; }
    }
}
