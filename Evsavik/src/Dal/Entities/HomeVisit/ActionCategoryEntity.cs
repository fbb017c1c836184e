/*
 * sqlite-net row for an action category: a caller-set integer key, two description texts and an
 * icon path.
 */
using SQLite;

namespace Evsavik.Dal.Entities.HomeVisit
{
    public class ActionCategoryEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ActionCategoryDescShort { get; set; }
        public string ActionCategoryDescription { get; set; }
    
        public string ActionIconPath { get; set; }
    }
}
