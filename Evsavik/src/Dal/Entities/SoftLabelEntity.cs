/*
 * sqlite-net row holding the configurable singular and plural wording for service users, employees
 * and homes, keyed by integer Id with an ObjectState value.
 */
using SQLite;
namespace Evsavik.Dal.Entities
{
    public class SoftLabelEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string ServiceUserLabel { get; set; }
        public string EmployeeLabel { get; set; }
        public string HomeLabel { get; set; }
        public string PluralHomeLabel { get; set; }
        public string PluralEmployeeLabel { get; set; }
        public string PluralServiceUserLabel { get; set; }
        public int ObjectState {get; set; }
    }
}
