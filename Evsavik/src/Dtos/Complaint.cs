/*
 * Models one complaint about a home. It holds when the complaint was made and last raised, its
 * description and the action taken, and its review, due and close dates. It also holds state flags
 * and comments. The category, home, shift and creator come both as ids and as name strings.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class Complaint
    {

        public string ActionTaken { get; set; }
        public bool? ArchiveAfterClosing { get; set; }
        public int? CategoryId { get; set; }
        public string CategoryName { get; set; }
        public bool? Closed { get; set; }
        public DateTime? CloseDateTime { get; set; }
        public IEnumerable<ComplaintComment> Comments { get; set; }
        public int? ComplainedBefore { get; set; }
        public virtual ComplaintCategory ComplaintCategories { get; set; }
        public DateTime? ComplaintDateTime { get; set; }
        public bool? Created { get; set; }
        public string CreatorUserFullName { get; set; }
        public int? CreatorUserId { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// DueDate is the only non-nullable date here, so it holds DateTime.MinValue when it is
        /// never set.
        /// </summary>
        public DateTime DueDate { get; set; }
        public int? EmployeeId { get; set; }
        public virtual Home Home { get; set; }
        public int? HomeId { get; set; }
        public string HomeName { get; set; }
        public int Id { get; set; }
        public DateTime? LastComplaintDateTime { get; set; }
        public string LogNumber { get; set; }
        public int? PersonType { get; set; }
        public bool? Resolved { get; set; }
        public DateTime? ReviewDateTime { get; set; }
        public int? ShiftId { get; set; }
        public string ShiftName { get; set; }
        public string StatusName { get; set; }
        public string VictimName { get; set; }


    }
}
