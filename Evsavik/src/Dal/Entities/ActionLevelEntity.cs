/*
 * SQLite row of an action level: its name, two display flags, and its permissions kept as one
 * string.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ActionLevelEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public bool ShowLevelSelector { get; set; }
        public bool ShowTipsBox { get; set; }
        public string PermissionsString { get; set; }
    }
}
