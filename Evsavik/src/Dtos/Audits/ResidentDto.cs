/*
 * Describes one resident of a home. The resident has both a numeric Id and a ResidentGuid string,
 * and the home and resident-type names are carried next to their ids.
 */
using System;

namespace Evsavik.Dtos.Audits
{
    public class ResidentDto
    { 
        public string  ResidentGuid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int ResidentTypeId { get; set; }
        public DateTimeOffset? DateOfBirth { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public string ResidentTypeName { get; set; }
        public string FullName { get; set; }
    }
}
