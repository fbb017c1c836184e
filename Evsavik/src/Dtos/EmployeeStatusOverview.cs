/*
 * Status entry for an employee in which every field is nullable, so Finished and Overlap each have
 * three states: true, false or unset.
 */
using System;

namespace Evsavik.Dtos
{
    public class EmployeeStatusOverview
    {
        public DateTime? DateOfEntry { get; set; }
        public int? EmployeeId { get; set; }
        public bool? Finished { get; set; }
        /// <summary>
        /// FromTime and ToTime are DateTimeOffset values that carry an offset, unlike DateOfEntry,
        /// which is a plain DateTime.
        /// </summary>
        public DateTimeOffset? FromTime { get; set; }
        public int? Id { get; set; }
        public bool? Overlap { get; set; }
        public string Reason { get; set; }
        public string StatusDescription { get; set; }
        public int? StatusId { get; set; }
        public DateTimeOffset? ToTime { get; set; }
    }
}
