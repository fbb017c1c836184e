/*
 * Carries a reviewer's id and full name with a count of their tasks.
 */
namespace Evsavik.Dtos.IncidentManagement
{
    public class Reviewer
    {
        public int Id { get; set; }

        public string FullName { get; set; }

        public int TasksCount { get; set; }
    }
}
