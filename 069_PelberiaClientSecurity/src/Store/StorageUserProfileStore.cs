/*
 * Keeps the last user profile and each user's configuration as JSON through an IStorageManager.
 * The profile has one fixed file. Each configuration goes in its own file, whose name holds the
 * user name with characters invalid in file names replaced. All loads go through Load, which
 * returns null for a missing or empty file, and all saves overwrite. Clear deletes only the
 * profile file, so per-user configurations stay.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelberia.Client.Security.Store.Internal;
using Pelberia.Data;
using Pelberia.Data.Storage;

namespace Pelberia.Client.Security.Store
{
    /// <summary>
    /// Profile store over IStorageManager: the last profile in one JSON file, each user's
    /// configuration in a file named after the user. Clear removes the profile only.
    /// </summary>
    public class StorageUserProfileStore : IUserProfileStore
    {
        private const string ProfileFileName = "profile.json";

        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            Converters = { new LoginTokenSetJsonConverter() }
        };

        private readonly IStorageManager storage;

        public StorageUserProfileStore(IStorageManager storage)
        {
            this.storage = storage;
        }

        public Task<IUserProfile> LoadProfile()
        {
            return Task.FromResult<IUserProfile>(Load<PersistedUserProfile>(ProfileFileName));
        }

        /// <summary>
        /// The profile is written through JObject with the same settings as the other files, so any
        /// token values it holds go through the same converter.
        /// </summary>
        public Task SaveProfile(IUserProfile profile)
        {
            // The runtime profile is written with all its public values, so the persisted copy
            // reads back the names it shares (First and Last included).
            var json = JObject.FromObject(profile, JsonSerializer.Create(Settings));
            storage.SaveData(ProfileFileName, json.ToString(Formatting.None));
            return Task.CompletedTask;
        }

        public Task<IUserProfileConfiguration> LoadProfileConfiguration(string userName)
        {
            return Task.FromResult<IUserProfileConfiguration>(Load<UserProfileConfiguration>(ConfigurationFileName(userName)));
        }

        public Task SaveProfileConfiguration(IUserProfile profile)
        {
            // Only the profile's DefaultSport is kept, and it is read back as LastSelectedSport.
            var configuration = new UserProfileConfiguration { LastSelectedSport = profile.DefaultSport };
            storage.SaveData(ConfigurationFileName(profile.UserName), JsonConvert.SerializeObject(configuration, Settings));
            return Task.CompletedTask;
        }

        public void Clear()
        {
            if (storage.Exists(ProfileFileName))
            {
                storage.Delete(ProfileFileName);
            }
        }

        private T Load<T>(string fileName) where T : class
        {
            if (!storage.Exists(fileName))
            {
                return null;
            }

            var data = storage.LoadData(fileName);
            // Empty content counts as absent, so an empty file gives null, the same result as no
            // file.
            return string.IsNullOrEmpty(data) ? null : JsonConvert.DeserializeObject<T>(data, Settings);
        }

        private static string ConfigurationFileName(string userName)
        {
            // A null user name is treated as empty. Distinct names can share a file: "a/b" and
            // "a_b" both become profile.a_b.config.json, because '/' is an invalid file-name
            // character.
            var safeName = new string((userName ?? string.Empty).Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c).ToArray());
            return $"profile.{safeName}.config.json";
        }
    }
}
