/*
 * Pairs a numeric id with a display name for an abuse action.
 */
namespace Evsavik.Dtos
{
    public class AbuseActionTaken
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
