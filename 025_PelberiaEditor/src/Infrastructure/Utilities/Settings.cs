/*
 * ISettings adapter over the shared StorageSettings dictionary: Set and Remove go straight to it,
 * and it writes them to disk. TryGetValue returns a stored value directly when it is already of
 * type T, or deserializes a JObject, as loaded from the JSON file, into T; a missing key, null or
 * other shape gives false and default.
 */
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Infrastructure.Utilities;

public class Settings : ISettings
{
    public void Set(string key, object value)
    {
        StorageSettings.Instance[key] = value;
    }

    public bool Remove(string key)
    {
        return StorageSettings.Instance.Remove(key);
    }

    public IEnumerable<string> GetKeys()
    {
        return StorageSettings.Instance.Keys.AsEnumerable();
    }

    public bool TryGetValue<T>(string key, out T value)
    {
        value = default!;
        if (StorageSettings.Instance.TryGetValue(key, out var storedValue))
        {
            if (storedValue != null)
            {
                // Values read back from the file keep Json.NET's types, e.g. integers come back as
                // long, so TryGetValue<int> on a reloaded number returns false.
                if (typeof(T).IsAssignableFrom(storedValue.GetType()))
                {
                    value = (T)storedValue;
                    return true;
                }

                // Nested objects loaded from the file are JObject and are turned into T through
                // their JSON text; arrays load as JArray and fall through to false.
                if (storedValue is Newtonsoft.Json.Linq.JObject jObject)
                {
                    value = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(jObject.ToString())!;
                    return true;
                }
            }
        }

        return false;
    }
}
