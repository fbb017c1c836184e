/*
 * SQLite row for one risk impact, keyed by Id, holding its name and description.
 */
using SQLite;

namespace Evsavik.Dtos.Audits
{
    public  class RiskImpactsEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }

}
