/*
 * Data holder for a home record that holds address and contact fields, capacity and status values,
 * and navigation properties to its managers, provider, region, sub-region and related record
 * collections. The constructor initialises only ManagerHomeVisitReports. Audits, Complaints,
 * Employees, MedicationErrorReports and HouseholdNames stay null until they are assigned.
 */
using System;
using System.Collections.Generic;

namespace Evsavik.Dtos
{
    public class Home
    {
        public Home()
        {
            ManagerHomeVisitReports = new HashSet<ManagerHomeVisitReport>();
        }

        public string Address_Area { get; set; }
        public string Address_City { get; set; }
        public string Address_County { get; set; }
        public string Address_Line { get; set; }
        public string Address_LocalAuthority { get; set; }
        public string Address_Postcode { get; set; }
        /// <summary>
        /// AreaManager and HomeManager are Employee references with no matching id fields in this
        /// class.
        /// </summary>
        public virtual Employee AreaManager { get; set; }
        public virtual ICollection<AuditV2> Audits { get; set; }
        public int? Capacity { get; set; }
        public virtual ICollection<Complaint> Complaints { get; set; }
        public string CQCLocationID { get; set; }
        public string CQCLocationURL { get; set; }
        public string Email { get; set; }
        public virtual ICollection<Employee> Employees { get; set; }
        public string Fax { get; set; }
        public virtual Employee HomeManager { get; set; }
        /// <summary>
        /// Stored apart from HomeManager, so it is not updated when the manager reference changes.
        /// </summary>
        public string HomeManagerEmail { get; set; }
        public List<string> HouseholdNames { get; set; }
        public int Id { get; set; }
        public bool IsActive { get; set; }
        public virtual ICollection<ManagerHomeVisitReport> ManagerHomeVisitReports { get; set; }
        public virtual ICollection<MedicationErrorReport> MedicationErrorReports { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public int? Population { get; set; }
        /// <summary>
        /// Provider, Region and SubRegion each sit beside a nullable id, and nothing in the class
        /// keeps the object and its id in step.
        /// </summary>
        public virtual Provider Provider { get; set; }
        public int? ProviderId { get; set; }
        public virtual Region Region { get; set; }
        public int? RegionId { get; set; }
        public string RegulatedActivities { get; set; }
        public DateTime? StartDate { get; set; }
        public int? Status { get; set; }
        public virtual SubRegion SubRegion { get; set; }
        public int? SubRegionId { get; set; }
        public int? TotalEmployees { get; set; }
        public string Website { get; set; }
    }
}
