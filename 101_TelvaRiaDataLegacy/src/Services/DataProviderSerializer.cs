/*
 * Wraps Newtonsoft.Json so that serializing and deserializing share one settings factory. Type
 * names are written only where the runtime type differs from the declared one, assembly names are
 * kept short, unknown JSON members are skipped, and one binder instance resolves every type name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TelvaRia.Data.Legacy.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public class DataProviderSerializer : IDataProviderSerializer
{
    private readonly ISerializationBinder _binder = new TypeNameSerializationBinder();

    public string Serialize<T>(T obj)
    {
        return JsonConvert.SerializeObject(obj, CreateSerializerSettings());
    }

    public T Deserialize<T>(string json, bool ignoreDeclaredTypes = false)
    {
        var serializerSettings = CreateSerializerSettings();
        // Turning type name handling off means embedded type names are not used to pick classes,
        // so T's declared member types are built instead.
        if (ignoreDeclaredTypes)
        {
            serializerSettings.TypeNameHandling = TypeNameHandling.None;
        }
        return JsonConvert.DeserializeObject<T>(json, serializerSettings);
    }

    /// <summary>
    /// Each call builds fresh settings, so Deserialize can change one option without affecting
    /// other calls. Subclasses override this to change the format of both methods.
    /// </summary>
    protected virtual JsonSerializerSettings CreateSerializerSettings()
    {
        return new()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            SerializationBinder = _binder,
        };
    }
}
