/*
 * Keeps one set of credentials as JSON through an IStorageManager, in a file named after the
 * store, so stores with different names do not overwrite each other. A missing or empty file loads
 * as null credentials. Saving overwrites the file, and Clear deletes it only if it exists. Every
 * call runs synchronously and returns a task that has already finished.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Pelberia.Client.Security.Store.Internal;
using Pelberia.Data;
using Pelberia.Data.Storage;

namespace Pelberia.Client.Security.Store
{
    /// <summary>
    /// Credential store over IStorageManager: one JSON file named after the store.
    /// </summary>
    public class StorageTokensStore : ICredentialStore
    {
        /// <summary>
        /// Load and save both use these settings, so Tokens go through the same converter when
        /// written and when read.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new LoginTokenSetJsonConverter() }
        };

        private readonly string fileName;
        private readonly IStorageManager storage;

        public StorageTokensStore(string name, IStorageManager storage)
        {
            // For the name "main" the file is main.credentials.json.
            this.fileName = name + ".credentials.json";
            this.storage = storage;
        }

        public Task<IUserCredentials> LoadCredentials()
        {
            if (!storage.Exists(fileName))
            {
                return Task.FromResult<IUserCredentials>(null);
            }

            var data = storage.LoadData(fileName);
            var credentials = string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<PersistedCredentials>(data, Settings);
            return Task.FromResult<IUserCredentials>(credentials);
        }

        public Task SaveCredentials(IUserCredentials credentials)
        {
            // Only the name and tokens are written, whatever else the passed object carries; a
            // null credentials argument throws here.
            var persisted = new PersistedCredentials { UserName = credentials.UserName, Tokens = credentials.Tokens };
            storage.SaveData(fileName, JsonConvert.SerializeObject(persisted, Settings));
            return Task.CompletedTask;
        }

        public void Clear()
        {
            if (storage.Exists(fileName))
            {
                storage.Delete(fileName);
            }
        }
    }
}
