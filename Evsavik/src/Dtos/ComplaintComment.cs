/*
 * Records one comment on a complaint, with when it was written and the creating employee's id and
 * full name.
 */
using System;

namespace Evsavik.Dtos
{
    public class ComplaintComment
    {
        public string Comment { get; set; }
        public int ComplaintId { get; set; }
        public string CreatedByEmployeeFullName { get; set; }
        public int CreatedByEmployeeId { get; set; }
        public DateTime DateCreated { get; set; }
        public int Id { get; set; }
    }
}
