/*
 * Holds a shorter resident record than NewResidentEntity, with name, type, birth date and home,
 * keyed by the string Guid rather than the int Id.
 */
using System;
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class ResidentEntity
    {
        [PrimaryKey]
        public string Guid { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public int ResidentTypeId { get; set; }
        /// <summary>
        /// Nullable, so an unknown birth date is null.
        /// </summary>
        public DateTimeOffset? DateOfBirth { get; set; }
        public int HomeId { get; set; }
        public string HomeName { get; set; }
        public string ResidentTypeName { get; set; }
    }
}
