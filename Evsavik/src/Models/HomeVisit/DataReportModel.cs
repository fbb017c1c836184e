/*
 * Pairs a report's integer id with its display name.
 */
namespace Evsavik.Models.HomeVisit
{
    public class DataReportModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
