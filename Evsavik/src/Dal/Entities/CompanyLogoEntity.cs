/*
 * Stores a logo's raw bytes, one row per CompanyCode.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class CompanyLogoEntity
    {
        [PrimaryKey]
        public string CompanyCode { get; set; }
        public byte[] ImageBytes { get; set; }
    }
}
