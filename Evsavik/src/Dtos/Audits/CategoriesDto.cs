/*
 * Id, name and description for one category, with no behaviour.
 */
namespace Evsavik.Dtos.Audits
{
    public class CategoriesDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
