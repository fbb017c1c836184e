/*
 * Holds one dashboard list entry's image and name.
 */
namespace Evsavik.Models
{
    public class DashboardModel
    {
        public string ListItemImage { get; set; }
        public string ListItemName { get; set; }
    }
}
