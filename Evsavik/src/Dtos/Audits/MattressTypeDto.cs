/*
 * Id, name and description for one mattress type, with no behaviour.
 */
namespace Evsavik.Dtos.Audits
{
    public class MattressTypeDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}
