/*
 * Pairs a person type identifier with its name.
 */
namespace Evsavik.Dtos
{
    public class PersonType
    {
        public int Id { get; set; }
        public string PersonTypeName { get; set; }
    }
}
