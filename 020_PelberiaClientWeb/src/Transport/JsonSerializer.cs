/*
 * Uses Newtonsoft JSON with embedded type names. Serialization writes "$type" on every object so
 * the receiver can rebuild concrete types. Deserialization reads "$type" only where the declared
 * type needs it, and a binder checks each named type before it is resolved.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Pelberia.Client.Web.Transport
{
    public class JsonSerializer : ISerializer
    {
        private readonly JsonSerializerSettings deserializeSettings;
        private readonly JsonSerializerSettings serializeSettings;

        public JsonSerializer()
        {
            // With Auto, type names are read only where the declared type differs from the runtime
            // type, and every name goes through the binder.
            this.deserializeSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, SerializationBinder = new ModelTypesBinder() };
            // Objects writes "$type" on every object, including the root.
            this.serializeSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects };
        }

        public string Serialize<T>(T data)
        {
            return JsonConvert.SerializeObject(data, serializeSettings);
        }
        
        public T Deserialize<T>(string serializedData)
        {
            return JsonConvert.DeserializeObject<T>(serializedData, deserializeSettings);
        }

        // A "$type" in a reply may name only the model types (LanvaLix.*) of this assembly.
        private sealed class ModelTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Both checks must pass. The assembly is compared by simple name only, and the
                // type name prefix is compared ordinally. A name that fails either check throws
                // instead of being resolved.
                if (assemblyName != typeof(JsonSerializer).Assembly.GetName().Name || !typeName.StartsWith("LanvaLix.", StringComparison.Ordinal))
                {
                    throw new JsonSerializationException($"Type '{typeName}, {assemblyName}' is not allowed in a reply.");
                }
                return base.BindToType(assemblyName, typeName);
            }
        }
    }
}
