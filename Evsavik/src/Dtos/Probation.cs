/*
 * Holds a probation reason and its employees. The constructor sets Employees to an empty HashSet,
 * so it is not null unless it is reassigned.
 */
namespace Evsavik.Dtos
{
    using System.Collections.Generic;

    public class Probation
    {
        public Probation()
        {
            this.Employees = new HashSet<Employee>();
        }
        public virtual System.Collections.Generic.ICollection<Employee> Employees { get; set; }
        public int Id { get; set; }
        public string Reason { get; set; }
    }
}
