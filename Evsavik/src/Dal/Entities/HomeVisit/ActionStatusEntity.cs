/*
 * Action status lookup keyed by Id, with a long and a short description.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionStatusEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ActionStatusDescription { get; set; }
        public string ActionStatusDescShort { get; set; }
    }
}
