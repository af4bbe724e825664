using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Common.Procedures {
    /// <summary>
    /// JSON to Class deserialization is done through the class name and not through enums because this allows e.g. customer extensions without having to modify the central system class.
    /// But as the json deserialization can't determine the class when just the parent class is known, this class does the logic for it.
    /// </summary>
    internal class OperationJsonConverter : JsonConverter<Operation> {
        /// <summary>
        /// Read-only converter; serialization uses the default writer.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, Operation value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }

        public override Operation ReadJson(JsonReader reader, Type objectType, Operation existingValue, bool hasExistingValue, JsonSerializer serializer) {
            JObject jsonObject = JObject.Load(reader);

            // The "Type" field is matched case-insensitively against OperationType; a type that is
            // unknown or has no class gives null.
            var typeString = jsonObject["Type"]?.Value<string>();
            if (Enum.TryParse(typeString, true, out Operation.OperationType type)) {
                var operationType = Operation.GetTargetClass(type);
                if (operationType != null) {
                    // unregister temporarily in order to call the default class and not get stuck in an infinite loop
                    serializer.Converters.Remove(this);
                    var operation = jsonObject.ToObject(operationType, serializer);
                    serializer.Converters.Add(this);
                    return operation as Operation;
                }
            }
            return null;
        }
    }
}
