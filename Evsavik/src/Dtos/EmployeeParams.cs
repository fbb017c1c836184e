/*
 * Employee values in which every field is optional: the strings may be null and both ids are
 * nullable.
 */
namespace Evsavik.Dtos
{
    public class EmployeeParams
    {
        public string FullName { get; set; }

        public string Grade { get; set; }

        public int? HomeId { get; set; }

        public string HomeName { get; set; }

        public int? Id { get; set; }

    }   
}
