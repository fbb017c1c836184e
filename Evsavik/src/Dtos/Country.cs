/*
 * Plain data holder for a country record; its constructor starts Employees as an empty HashSet, so
 * a newly built instance never has a null collection.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class Country
    {
        public Country()
        {
            Employees = new HashSet<Employee>();
        }

        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public virtual ICollection<Employee> Employees { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public bool RequiresCQCNumber { get; set; }
    }
}
