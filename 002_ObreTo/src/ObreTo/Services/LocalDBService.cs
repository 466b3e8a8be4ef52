/*
 * Keeps a local SQLite store with one table of theme entries and one of queued songs, opened
 * lazily on a single async connection. Each public method first awaits Init, so callers need no
 * setup step. Saving a theme replaces any row with the same Seq and Title. Saving a song can put
 * it ahead of all others by giving it the top Priority plus one. Song reads sort by Priority
 * descending, then ID ascending, so GetFirstReservedSong returns the head of the list that
 * GetItemsAsync returns.
 */
using SQLite;
using ObreTo.Models;

namespace ObreTo.Services;

public class LocalDBService
{
    /// <summary>
    /// Null until the first Init call; afterwards every method reuses this connection.
    /// </summary>
    SQLiteAsyncConnection Database;
    async Task Init()
    {
        // Later calls return here, so the tables are created only on the first call.
        if (Database is not null)
            return;

        Database = new SQLiteAsyncConnection(AppSettings.DatabasePath, AppSettings.Flags);
        _ = await Database.CreateTableAsync<SongInfoLocal>();
        _ = await Database.CreateTableAsync<ThemeInfo>();
    }
    #region  ThemeItems
    public async Task<int> SaveThemeItem(ThemeInfo item)
    {
        await Init();
        // Deleting the row that matches both Seq and Title first turns the insert into a replace
        // instead of adding a duplicate.
        await DeleteThemeItemAsync(item);
        return await Database.InsertAsync(item);
    }

    public async Task SaveThemeItemsAsync(List<ThemeInfo> themeInfos)
    {
        // A null list is ignored; each item then goes through the delete-then-insert path one at a
        // time.
        if (themeInfos == null)
            return;

        foreach (ThemeInfo themeInfo in themeInfos)
            await SaveThemeItem(themeInfo);
    }

    public async Task<List<ThemeInfo>> GetThemeItemsAsync()
    {
        await Init();
        return await Database.Table<ThemeInfo>().ToListAsync();
    }

    public async Task<ThemeInfo> GetThemeItemAsync(int seq)
    {
        await Init();
        // Returns null when no row has this Seq.
        return await Database.Table<ThemeInfo>().Where(i => i.Seq == seq).FirstOrDefaultAsync();
    }

    public async Task<int> DeleteThemeItemAsync(ThemeInfo item)
    {
        await Init();
        return await Database.Table<ThemeInfo>().Where(i => i.Seq == item.Seq && i.Title == item.Title).DeleteAsync();
    }

    public async Task<int> DeleteThemeItemAsync(int seq)
    {
        await Init();
        // Unlike the overload above, this removes every theme row with this Seq, whatever its
        // Title.
        return await Database.Table<ThemeInfo>().Where(i => i.Seq == seq).DeleteAsync();
    }
    public async Task DeleteThemeItemsAsync()
    {
        await Init();
        await Database.Table<ThemeInfo>().DeleteAsync();
    }
    #endregion
    #region  SongItems
    public async Task<int> SaveItem(SongInfoBase item, bool bPriority = false)
    {
        SongInfoLocal songinfoLocal = new SongInfoLocal(item);

        await Init();
        // Example: if the highest stored Priority is 3, the new song gets 4; on an empty table it
        // gets 1. Without bPriority the Priority is left as the SongInfoLocal constructor set it.
        if (bPriority)
        {
            string sqlSearch = "SELECT * FROM SongInfoLocal ORDER BY Priority DESC;";
            SongInfoLocal song = (await Database.QueryAsync<SongInfoLocal>(sqlSearch)).FirstOrDefault();
            int newPriority = song != null ? song.Priority + 1 : 1;
            songinfoLocal.Priority = newPriority;
        }
        return Database.InsertAsync(songinfoLocal).Result;
    }

    public async Task GetReOrderItemsSaveAsync(List<SongInfoBase> itemList)
    {
        if (itemList == null)
            return;

        if (itemList.Count == 0)
            return;

        await Init();
        // The whole table is cleared and rebuilt in list order; a null or empty list returns first
        // and leaves the table untouched.
        await DeleteItemsAsync();

        foreach (SongInfoBase songBase in itemList)
        {
            SongInfoLocal localSong = new SongInfoLocal(songBase);
            await Database.InsertAsync(localSong);
        }
    }

    public async Task<SongInfoLocal> GetFirstReservedSong()
    {
        await Init();
        // Higher Priority comes first, and among equal priorities the lower ID comes first; an
        // empty table yields null.
        string sqlSearch = "SELECT * FROM SongInfoLocal ORDER BY " +
        " Priority DESC, ID ASC";
        return (await Database.QueryAsync<SongInfoLocal>(sqlSearch)).FirstOrDefault();
    }

    public async Task<List<SongInfoLocal>> GetItemsAsync()
    {
        await Init();
        string sqlSearch = "SELECT * FROM SongInfoLocal ORDER BY " +
        " Priority DESC, ID ASC";
        return await Database.QueryAsync<SongInfoLocal>(sqlSearch);
    }

    public async Task<SongInfoLocal> GetItemAsync(int pro)
    {
        await Init();
        return await Database.Table<SongInfoLocal>().Where(i => i.Pro == pro).FirstOrDefaultAsync();
    }

    public async Task<int> DeleteItemAsync(SongInfoLocal item)
    {
        await Init();
        return await Database.DeleteAsync(item);
    }

    public async Task<int> DeleteItemAsync(int id)
    {
        await Init();
        return await Database.Table<SongInfoLocal>().Where(i => i.ID == id).DeleteAsync();
    }
    public async Task DeleteItemsAsync()
    {
        await Init();
        // Only rows with ID above zero are deleted.
        await Database.Table<SongInfoLocal>().Where(i => i.ID > 0).DeleteAsync();
    }
    #endregion
}
