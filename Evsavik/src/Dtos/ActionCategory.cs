/*
 * Describes an action category by long and short text, an icon path and an id.
 */
namespace Evsavik.Dtos
{
    public class ActionCategory
    {
        public string ActionCategoryDescription { get; set; }
        public string ActionCategoryDescShort { get; set; }
        public string ActionIconPath { get; set; }
        public int Id { get; set; }
    }
}
