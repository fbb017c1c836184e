/*
 * Pairs a toolbar item's name with the command it runs.
 */
using Evsavik.Helpers;

namespace Evsavik.Models
{
    public class CustomToolbarItemsModel
    {
        public string ToolBarItemName { get; set; }
        public RelayCommand ToolbarItemCommand { get; set; }
    }
}
