/*
 * Id, name and description for one impact entry, with no behaviour.
 */
namespace Evsavik.Dtos.Audits
{
    public class ImpactsDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

    }
}
