/*
 * Declares one awaitable InitializeData step for implementing types.
 */
using System.Threading.Tasks;

namespace Evsavik.ViewModel.Base
{
    public interface ICanBeInitialized
    {
        Task InitializeData();
    }
}
