/*
 * Holds singular and plural label text for service users, employees and homes, plus an id and an
 * ObjectState int.
 */
namespace Evsavik.Dtos
{
    public class SoftLabelsDto
    {
        public int Id { get; set; }
        public string ServiceUserLabel { get; set; }
        public string EmployeeLabel { get; set; }
        public string HomeLabel { get; set; }
       
        public string PluralHomeLabel { get; set; }
        public string PluralEmployeeLabel { get; set; }
        public string PluralServiceUserLabel { get; set; }
        public int ObjectState { get; set; }
    }
}
