/*
 * Declares asynchronous get and set of string values by key, plus synchronous single-key and full
 * removal.
 */
using System.Threading.Tasks;

namespace Evsavik.Interfaces
{
    public interface ISecureStorageService
    {
        Task<string> GetAsync(string key);

        Task<bool> SetAsync(string key, string value);

        bool Remove(string key);

        bool RemoveAll();
    }
}
