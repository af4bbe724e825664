using Newtonsoft.Json;

namespace Pelberia.Client.Web.Transport
{
    public class JsonSerializer : ISerializer
    {
        private readonly JsonSerializerSettings deserializeSettings;
        private readonly JsonSerializerSettings serializeSettings;

        public JsonSerializer()
        {
            this.deserializeSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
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
    }
}
