using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Pelberia.Common.Procedures {

    /// <summary>
    /// JSON to Class deserialization is done through the class name and not through enums because this allows e.g. customer extensions without having to modify the central system class.
    /// But as the json deserialization can't determine the class when just the parent class is known, this class does the logic for it.
    /// </summary>
    internal class OperationActionJsonConverter : JsonConverter<ConfigurationAction> {
        /// <summary>
        /// Read-only converter; serialization uses the default writer.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, ConfigurationAction value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override ConfigurationAction ReadJson(JsonReader reader, Type objectType, ConfigurationAction existingValue, bool hasExistingValue, JsonSerializer serializer) {
            // The "Type" field is parsed case-insensitively into the enum, and the enum maps to a
            // concrete class.
            JObject jsonObject = JObject.Load(reader);

            var typeString = jsonObject["Type"]?.Value<string>();
            if (Enum.TryParse(typeString, true, out ConfigurationAction.ConfigurationActionType type)) {
                var actionType = ConfigurationAction.GetTargetClass(type);
                if (actionType != null) {
                    // unregister temporarily in order to call the default class and not get stuck in an infinite loop
                    serializer.Converters.Remove(this);
                    // Removing the converter is needed because ToObject with this serializer would
                    // call this converter again. This changes a shared serializer and is not
                    // thread safe.
                    var action = jsonObject.ToObject(actionType, serializer);
                    serializer.Converters.Add(this);
                    return action as ConfigurationAction;
                }
            }
            // Unknown or missing types give null rather than an exception.
            return null;
        }
    }
}
