/*
 * Identification type with a name; its constructor starts Employees as an empty HashSet, so a new
 * instance's collection is not null.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class IdentificationType
    {
        public IdentificationType()
        {
            Employees = new HashSet<Employee>();
        }
        public virtual ICollection<Employee> Employees { get; set; }
        public int Id { get; set; }
        public string IdentificationName { get; set; }
    }
}
