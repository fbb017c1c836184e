/*
 * Holds one risk category per int Id with its name and description.
 */
using SQLite;
namespace Evsavik.Dal.Entities.Audits
{
    public class RiskCategoryEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
