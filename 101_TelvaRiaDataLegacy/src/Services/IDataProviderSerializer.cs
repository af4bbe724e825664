/*
 * Turns any value into a JSON string and reads one back as T, possibly null, with an optional flag
 * that defaults to false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using TelvaRia.Data.Legacy.Persistance;
using System.Runtime.Serialization.Formatters;

namespace TelvaRia.Data.Legacy.Services;

public interface IDataProviderSerializer
{
    string Serialize<T>(T obj);

    T? Deserialize<T>(string json, bool ignoreDeclaredTypes = false);
}
