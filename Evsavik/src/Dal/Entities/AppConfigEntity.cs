/*
 * Key/value configuration row stored with sqlite-net and keyed by Id. Value is held as text
 * whatever InputType says.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class AppConfigEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public string InputType { get; set; }
        public bool IsActive { get; set; }
    }
}
