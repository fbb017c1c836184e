/*
 * Groups AuditKLOE items under a section; the class is itself the list, and Kloes is a separate
 * list that starts null.
 */
using Evsavik.Dtos;
using System.Collections.Generic;

namespace Evsavik.Models.HomeVisit
{
    public class SectionKloesModel:List<AuditKLOE>
    {
        public List<AuditKLOE> Kloes { get; set; }
        public int SectionId { get; set; }
        public string SectionName { get; set; }
    }
}
