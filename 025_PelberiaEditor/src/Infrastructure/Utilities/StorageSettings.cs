/*
 * Process-wide string-keyed settings store, kept in memory and persisted as CustomStorage.json
 * under the local app data folder, the application name and the environment name from app
 * settings. The static constructor builds the dictionary, then the single instance, whose
 * constructor sets the paths and creates the folders, then the lock, and last loads the file,
 * which needs the folder the instance set. The indexers, Add(key, value), Remove(key) and Clear
 * rewrite the whole file after the change; reads take no lock.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using System.Collections;
using System.Configuration;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class StorageSettings : IDictionary<string, object>
{
    private static Dictionary<string, object> appDictionary;
    private static StorageSettings _storageSettings;
    private static readonly object _saveLock;
    private const string FileName = "CustomStorage.json";

    static string _appName;
    static string _environmentName;
    static string _localAppDataFolder;
    static string _folder;

    /// <summary>
    /// Private, so Instance from the static constructor is the only object; DoNotVerify returns the
    /// app data path without checking that it exists.
    /// </summary>
    StorageSettings()
    {
        _appName = Model.Constants.Application.Name;
        _environmentName = ConfigurationManager.AppSettings["AppConfig.Environment"]!;
        _localAppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            Environment.SpecialFolderOption.DoNotVerify);
        _folder = EnsureCreateFolder();
    }

    /// <summary>
    /// Creates the application folder, then its environment subfolder, and throws if the subfolder
    /// still does not exist.
    /// </summary>
    string EnsureCreateFolder()
    {
        var appFolder = Path.Combine(_localAppDataFolder, _appName);
        if (!Directory.Exists(appFolder))
        {
            Directory.CreateDirectory(appFolder);
        }

        var path = Path.Combine(_localAppDataFolder, _appName, _environmentName);
        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        if (!Directory.Exists(path))
        {
            throw new InvalidOperationException($"Folder does not exist {path}");
        }

        return path;
    }

    public static StorageSettings Instance => _storageSettings;

    /// <summary>
    /// Any exception thrown here, such as from folder creation, makes every later use of the type
    /// fail with TypeInitializationException.
    /// </summary>
    static StorageSettings()
    {
        appDictionary = new Dictionary<string, object>();
        _storageSettings = new StorageSettings();
        _saveLock = new object();
        LoadData();
    }

    /// <summary>
    /// A missing, empty or null-parsing file leaves the store empty; entries are copied only after
    /// the whole file has parsed.
    /// </summary>
    static void LoadData()
    {
        try
        {
            string dataFilePath = Path.Combine(_folder, FileName);
            if (!File.Exists(dataFilePath))
            {
                return;
            }

            var content = File.ReadAllText(dataFilePath);
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            var dictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
            if (dictionary == null)
            {
                return;
            }

            IDictionaryEnumerator enumerator = dictionary.GetEnumerator();
            while (enumerator.MoveNext())
            {
                appDictionary[enumerator.Key.ToString()!] = enumerator.Value!;
            }
        }
        catch (Exception e)
        {
            // Read or parse errors are logged and swallowed, so startup continues with no stored
            // settings.
            Log.Error(e, "Unknown error when opening settings file");
        }
    }

    /// <summary>
    /// Serializes the whole dictionary and overwrites the file; callers already holding the lock
    /// can enter again because the lock is reentrant.
    /// </summary>
    public void Save()
    {
        lock (_saveLock)
        {
            var filePath = Path.Combine(_folder, FileName);
            var json = JsonConvert.SerializeObject(appDictionary);
            File.WriteAllText(filePath, json);
        }
    }

    /// <summary>
    /// Returns defaultvalue for a missing key without storing it; the setter ignores defaultvalue
    /// and stores under key.
    /// </summary>
    public object this[string key, object defaultvalue]
    {
        get
        {
            if (appDictionary.ContainsKey(key))
            {
                return appDictionary[key];
            }
            else
            {
                return defaultvalue;
            }
        }

        set
        {
            lock (_saveLock)
            {
                appDictionary[key] = value;
                Save();
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key before Save runs, so nothing is written.
    /// </summary>
    public void Add(string key, object value)
    {
        lock (_saveLock)
        {
            appDictionary.Add(key, value);
            Save();
        }
    }

    public bool ContainsKey(
        string key)
    {
        return appDictionary.ContainsKey(key);
    }

    public ICollection<string> Keys => appDictionary.Keys;

    /// <summary>
    /// A null or empty key returns false before the dictionary is touched.
    /// </summary>
    public bool Remove(string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return false;
        }

        var removed = appDictionary.Remove(key);
        if (removed)
        {
            // If saving fails the entry stays removed in memory and false is returned.
            try
            {
                Save();
            }
            catch
            {
                return false;
            }
        }

        return removed;
    }

    public bool TryGetValue(string key, out object value)
    {
        return appDictionary.TryGetValue(key, out value!);
    }

    public ICollection<object> Values => appDictionary.Values;

    /// <summary>
    /// Unlike the two-argument indexer, the getter throws KeyNotFoundException for a missing key.
    /// </summary>
    public object this[string key]
    {
        get
        {
            return appDictionary[key];
        }

        set
        {
            lock (_saveLock)
            {
                appDictionary[key] = value;
                Save();
            }
        }
    }

    /// <summary>
    /// Adds to memory only; the file changes at the next call that saves.
    /// </summary>
    public void Add(KeyValuePair<string, object> item)
    {
        appDictionary.Add(item.Key, item.Value);
    }

    /// <summary>
    /// Writes an empty JSON object to the file.
    /// </summary>
    public void Clear()
    {
        appDictionary.Clear();
        Save();
    }

    /// <summary>
    /// Matches on the key alone; item.Value is not compared.
    /// </summary>
    public bool Contains(KeyValuePair<string, object> item)
    {
        return appDictionary.ContainsKey(item.Key);
    }

    public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
    {
        ((ICollection<KeyValuePair<string, object>>)appDictionary).CopyTo(array, arrayIndex);
    }

    public int Count => appDictionary.Count;

    public bool IsReadOnly => false;

    /// <summary>
    /// Removes by key alone, ignoring item.Value, and leaves the file as it is.
    /// </summary>
    public bool Remove(KeyValuePair<string, object> item)
    {
        return appDictionary.Remove(item.Key);
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        return appDictionary.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return appDictionary.GetEnumerator();
    }
}
