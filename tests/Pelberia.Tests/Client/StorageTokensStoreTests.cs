/*
 * Checks the round trip of StorageTokensStore through an IStorageManager. Credentials saved by one
 * store load back in a new store with the same application name, a store under another name finds
 * none, and Clear removes them. The in-memory storage's Files dictionary is the only state the
 * stores share.
 */
using Pelberia.Client.Security.Store;
using Pelberia.Data;
using Pelberia.Data.Storage;

namespace Pelberia.Tests.Client;

public class StorageTokensStoreTests
{
    // Stands for the disk: files kept in memory by name.
    private sealed class MemoryStorage : IStorageManager
    {
        public readonly Dictionary<string, string> Files = new();
        public bool SaveData(string fileName, string data) { Files[fileName] = data; return true; }
        /// <summary>
        /// An unknown name throws KeyNotFoundException here instead of returning null.
        /// </summary>
        public string LoadData(string fileName) => Files[fileName];
        public bool Exists(string fileName) => Files.ContainsKey(fileName);
        public void Delete(string fileName) => Files.Remove(fileName);
    }

    private sealed class Tokens : ILoginTokenSet
    {
        public string AccessToken { get; set; }
        public string IdToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTimeOffset? AuthenticationTime { get; set; }
        public DateTimeOffset? AccessTokenExpiresAt { get; set; }
        public DateTimeOffset? RefreshTokenExpiresAt { get; set; }
    }

    private sealed class Credentials : IUserCredentials
    {
        public ILoginTokenSet Tokens { get; set; }
        public string UserName { get; set; }
    }

    [Fact]
    public async Task Saved_credentials_load_back_in_a_new_store_until_cleared()
    {
        var storage = new MemoryStorage();
        // A fixed UTC time lets the loaded value compare equal. RefreshTokenExpiresAt stays null,
        // to check that a null survives the round trip.
        var expires = new DateTimeOffset(2030, 1, 2, 3, 4, 5, TimeSpan.Zero);
        await new StorageTokensStore("App", storage).SaveCredentials(new Credentials
        {
            UserName = "coach@team.test",
            Tokens = new Tokens { AccessToken = "access", IdToken = "id", RefreshToken = "refresh", AccessTokenExpiresAt = expires }
        });

        // A new store instance shows the credentials come from storage, not from the store that
        // saved them.
        var store = new StorageTokensStore("App", storage);
        var loaded = await store.LoadCredentials();

        Assert.Equal("coach@team.test", loaded.UserName);
        Assert.Equal("access", loaded.Tokens.AccessToken);
        Assert.Equal("refresh", loaded.Tokens.RefreshToken);
        Assert.Equal(expires, loaded.Tokens.AccessTokenExpiresAt);
        Assert.Null(loaded.Tokens.RefreshTokenExpiresAt);
        // Same storage, different application name: nothing is found, so the name keeps stores
        // apart.
        Assert.Null(await new StorageTokensStore("Other", storage).LoadCredentials());

        // Clear is synchronous, and the next load returns null.
        store.Clear();
        Assert.Null(await store.LoadCredentials());
    }
}
