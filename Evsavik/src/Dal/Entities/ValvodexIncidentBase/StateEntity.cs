/*
 * sqlite-net lookup row for a state, with name, identifier, lookup key, active flag and a Color
 * string; WorkFlowStateEntity has the same columns.
 */
using SQLite;
using Xamarin.Forms;

namespace Evsavik.Dal.Entities.ValvodexIncidentBase
{
    public class StateEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string UniqueIdentifier { get; set; }
        public string LookupKey { get; set; }
        public bool IsActive { get; set; }
        public string Color { get; set; }       
    }
}
