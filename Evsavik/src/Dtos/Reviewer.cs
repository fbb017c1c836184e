/*
 * Pairs a reviewer identifier with a full name.
 */
namespace Evsavik.Dtos
{
    public class Reviewer
    {
        public string FullName { get; set; }

        public int Id { get; set; }
    }
}
