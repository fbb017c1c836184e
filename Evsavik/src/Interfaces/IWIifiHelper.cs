/*
 * Declares a single read-only HostName string property.
 */
namespace Evsavik.Interfaces
{
    public interface IWIifiHelper
    {
        string HostName { get; }
    }
}
