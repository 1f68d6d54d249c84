/*
 * Declares how an implementer provides synchronous and asynchronous SQLite connections.
 */
namespace StoreExecution.Interfaces
{
    public interface ISQLitePlatform
    {
        SQLite.SQLiteConnection GetConnection();
        SQLite.SQLiteAsyncConnection GetConnectionAsync();
    }
}
