/*
 * Carries no data. Its only member is a parameterless constructor with an empty body.
 */
namespace Evsavik.Dtos
{
    public class Provider
    {
        public Provider()
        {
        }

    }
}
