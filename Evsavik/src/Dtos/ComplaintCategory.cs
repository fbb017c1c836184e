/*
 * Holds a complaint category's name and its complaints. The constructor starts that collection as
 * an empty set, so a new category holds an empty collection rather than null.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class ComplaintCategory
    {
        public ComplaintCategory()
        {
            Complaints = new HashSet<Complaint>();
        }

        public string CategoryName { get; set; }
        public virtual ICollection<Complaint> Complaints { get; set; }
        public int Id { get; set; }
    }
}
