/*
 * Stores one setting, the folder used for capture imports, as JSON in an App.Video.json file
 * inside a per-environment folder under the shared app data directory. Get reads that file and
 * returns null when it is absent, and GetOrDefault falls back to a fresh default instance. Save
 * deletes the file instead of writing it when the folder equals the default, so a file on disk
 * always means a non-default value. Every read, write and delete retries once a second on IO
 * errors, with no limit on attempts.
 */
using Newtonsoft.Json;
using Polly;
using System;
using System.IO;

namespace Pelberia.Baseball.Configuration
{
    public sealed class AppVideoSettings
    {
        static readonly string DefaultEncodeFolder = Path.Combine(ConfigurationProviderBase._appDataDirectory, "CaptureImports");

        public string ImportEncodeFolder { get; set; } = DefaultEncodeFolder;

        /// <summary>
        /// Plain string equality, so a path that differs from the default only by letter case or a
        /// trailing separator counts as non-default and gets saved.
        /// </summary>
        public bool IsDefault { get => ImportEncodeFolder == DefaultEncodeFolder; }

        public static AppVideoSettings Default { get => new AppVideoSettings { ImportEncodeFolder = DefaultEncodeFolder }; }

        static string GetSettingsFilePath(string environmentFolderName) =>
            Path.Combine(ConfigurationProviderBase._appDataDirectory, environmentFolderName, "App.Video.json");

        public static AppVideoSettings Get(string environmentFolderName)
        {
            string path = GetSettingsFilePath(environmentFolderName);
            // The early return skips the retry policy entirely for a missing file.
            if (!File.Exists(path))
                return null;

            string settingsJson;
            try
            {
                // The filter keeps not-found errors out of the retry loop, so a file removed
                // between the existence check and the read falls through to the catch and yields
                // null. A sharing violation or other IOException retries every second forever and
                // blocks the caller until the file becomes readable.
                settingsJson = Policy.Handle<IOException>(ex => ex is not (FileNotFoundException or DirectoryNotFoundException))
                    .WaitAndRetryForever(_ => TimeSpan.FromSeconds(1))
                    .Execute(() => File.ReadAllText(path));
            }
            catch (IOException ex) when (ex is FileNotFoundException or DirectoryNotFoundException)
            {
                return null;
            }
            // A file whose content is the JSON literal null deserializes to null, which
            // GetOrDefault then replaces with Default.
            return JsonConvert.DeserializeObject<AppVideoSettings>(settingsJson);
        }

        public static AppVideoSettings GetOrDefault(string environmentFolderName)
        {
            return Get(environmentFolderName) ?? Default;
        }

        public void Save(string environmentFolderName)
        {
            string filePath = GetSettingsFilePath(environmentFolderName);
            // A default value leaves no file behind, and a later Get then returns null.
            if (IsDefault)
            {
                if (File.Exists(filePath))
                {
                    Policy.Handle<IOException>().WaitAndRetryForever(_ => TimeSpan.FromSeconds(1))
                        .Execute(() => File.Delete(filePath));
                }
                return;
            }

            string directoryPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            string settingsJson = JsonConvert.SerializeObject(this);
            // The write has no retry limit, so a file that stays locked keeps Save from returning.
            Policy.Handle<IOException>().WaitAndRetryForever(_ => TimeSpan.FromSeconds(1))
                .Execute(() => File.WriteAllText(filePath, settingsJson));
        }
    }
}
