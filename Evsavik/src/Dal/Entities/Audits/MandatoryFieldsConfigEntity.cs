/*
 * Records, per int ID, whether a named field on a named form is mandatory and whether that setting
 * is active.
 */
using SQLite;

namespace Evsavik.Dal.Entities.Audits
{

    public class MandatoryFieldsConfigEntity
    {
        [PrimaryKey]
        public int ID { get; set; }
        public string FormName { get; set; }
        public string FieldName { get; set; }
        /// <summary>
        /// Nullable, so null exists as a third state beside true and false.
        /// </summary>
        public bool? IsMandatory { get; set; }
        public bool IsActive { get; set; }
    }
}
