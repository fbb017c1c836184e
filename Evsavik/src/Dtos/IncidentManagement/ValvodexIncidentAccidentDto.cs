/*
 * Wraps a result: a Count plus lists of full incident records and dashboard rows, each set
 * independently.
 */
using System.Collections.Generic;

namespace Evsavik.Dtos.IncidentManagement
{
    public class ValvodexIncidentAccidentDto
    {
        public int Count { get; set; }

        public List<ValvodexIncidentAccident> ValvodexIncidentAccident { get; set; }

        public List<IncidentDashboardDetails> IncidentAccidentDetails { get; set; }
    }
}
