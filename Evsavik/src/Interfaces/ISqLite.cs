/*
 * Declares access to asynchronous and synchronous SQLite connections and a local path.
 */
using SQLite;

namespace Evsavik.Interfaces
{
    public interface ISqLite
    {
        SQLiteAsyncConnection GetAsyncConnection();
        SQLiteConnection GetConnection();
        string GetLocalPath();
    }
}
