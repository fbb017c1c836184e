/*
 * Service type with only an empty parameterless constructor.
 */
namespace Evsavik.Services.FilePicker
{
    public class FileService
    {
        public FileService()
        {

        }
    }
}
