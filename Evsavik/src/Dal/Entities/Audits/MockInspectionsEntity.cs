/*
 * Keeps one result string per home, keyed by HomeId.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{
    public class MockInspectionsEntity
    {
        [PrimaryKey]
        public int HomeId { get; set; }
        public string ResultString { get; set; }
    }
}
