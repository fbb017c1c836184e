/*
 * Holds a single location name, with no id or other fields.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class LocationModel
    {
        public string Name { get; set; }
    }
}
