/*
 * Local SQLite row keyed by HomeId, so each home has at most one organisation name and home name.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class OrganisationTypeDetailsEntity
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string OrganisationName { get; set; }
        public string HomeName { get; set; }
    }
}
