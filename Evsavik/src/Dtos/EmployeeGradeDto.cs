/*
 * Grade entry whose Grade is text, with optional grade-type and manager-role ids and a home-based
 * flag.
 */
namespace Evsavik.Dtos
{
    public class EmployeeGradeDto
    {
        public int Id { get; set; }
        public string Grade { get; set; }
        public int? GradeTypeFk { get; set; }
        public int? ManagerRoleId { get; set; }
        public bool IsHomeBased { get; set; }
    }
}
