/*
 * Pairs an update's comment text with the name of whoever made it.
 */
namespace Evsavik.Models
{
    public class ActionUpdatesModel
    {
        public string Comment { get; set; }

        public string UpdatedBy { get; set; }
    }
}
