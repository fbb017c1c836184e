/*
 * Reviewer entry holding an id, a full name and a count of tasks.
 */
namespace Evsavik.Models.IncidentBoard
{
    public class ReviewerModel
    {
        public int Id { get; set; }
        public string FullName { get; set; }
        public int TasksCount { get; set; }
    }
}
