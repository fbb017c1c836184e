/*
 * sqlite-net row for an action priority, keyed by its given integer Id, with short and long
 * descriptions.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionPriorityEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ActionPriorityDescShort { get; set; }
        public string ActionPriorityDescription { get; set; }
    }
}
