/*
 * Id and display name of one resident type.
 */
namespace Evsavik.Dtos.Audits
{
    public class ResidentTypeDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
