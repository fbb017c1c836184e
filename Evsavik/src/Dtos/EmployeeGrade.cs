/*
 * Grade record holding a reason text and an Employees collection that starts null, because there
 * is no constructor.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class EmployeeGrade
    {       
        public virtual ICollection<Employee> Employees { get; set; }
        public int Id { get; set; }
        public string Reason { get; set; }
    }
}
