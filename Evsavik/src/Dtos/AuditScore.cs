/*
 * Pairs an audit score name with a colour string and an id.
 */
namespace Evsavik.Dtos
{
    public class AuditScore
    {
        public int Id { get; set; }
        public string ScoreColor { get; set; }
        public string ScoreName { get; set; }
    }
}
