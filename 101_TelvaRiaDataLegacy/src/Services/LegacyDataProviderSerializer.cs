/*
 * Keeps the base Serialize and Deserialize but swaps their settings: full assembly-qualified type
 * names on every object, preserved object references, and its own binder.
 */
using Newtonsoft.Json;
using TelvaRia.Data.Legacy.Persistance;

namespace TelvaRia.Data.Legacy.Services;

public class LegacyDataProviderSerializer : DataProviderSerializer, ILegacyDataProviderSerializer
{
    /// <summary>
    /// Used instead of the base binder, which stays private to the base class.
    /// </summary>
    private Newtonsoft.Json.Serialization.ISerializationBinder _binder = new V1ToV3FormatBinder();

    protected override JsonSerializerSettings CreateSerializerSettings()
    {
        return new()
        {
            TypeNameHandling = TypeNameHandling.Objects,
            TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Full,
            PreserveReferencesHandling = PreserveReferencesHandling.Objects,
            SerializationBinder = _binder
        };
    }
}
