/*
 * Marks one field on a named form as mandatory or not, and the nullable IsMandatory may be left
 * unset.
 */
namespace Evsavik.Dtos.Audits
{
    public class MandatoryFieldsConfigDto
    {
        public int ID { get; set; }
        public string FormName { get; set; }

        public string FieldName { get; set; }

        public bool? IsMandatory { get; set; }
        public bool IsActive { get; set; }

    }
}
