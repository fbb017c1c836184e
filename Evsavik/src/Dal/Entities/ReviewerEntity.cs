/*
 * Local SQLite row for a reviewer, keyed by Id, with a full name and a task count.
 */
using SQLite;

namespace Evsavik.Dal.Entities
{
    public class ReviewerEntity
    {
        [PrimaryKey]
        public int Id { get; set; }
        public string FullName { get; set; }
        public int TasksCount { get; set; }
    }
}
