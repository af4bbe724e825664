/*
 * Turns zone containers into indented JSON and back, reading the default zone sets from JSON files
 * embedded in the assembly. GetFromResources builds a resource name from the container name, reads
 * the whole resource as text and passes it to Deserialize. Deserialize registers
 * InputSettingsJsonConverter so the container's HMGridInputSettings is built through its
 * constructor, since its properties are get-only. Serialize writes with default serializer
 * settings and without this converter.
 */
using System;
using System.Linq;
using System.Text;
using Avalonia;
using Avalonia.Styling;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.IO;
using CS = Pelberia.Core.HeatMap.HMGridInputSettings;

namespace Pelberia.Baseball.UIModel.HeatMap
{
    /// <summary>
    /// Used to serialize and deserialize zone objects, which are used to identify zone containers with specific zones and a heatmap
    /// </summary>
    public static class ZonesSerializer
    {
        private sealed class InputSettingsJsonConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Only reading is supported; Serialize does not register this converter, so
                // writing settings never reaches this method.
                throw new NotSupportedException();
            }

            private static Rect ToRect(JToken obj)
            {
                return new Rect((double)obj["X"], (double)obj["Y"], (double)obj["Width"], (double)obj["Height"]);
            }

            private static Thickness ToThickness(JToken obj)
            {
                // A missing padding object yields a zero Thickness, whereas ToRect requires every
                // bounds field.
                return obj == null ? default(Thickness) : new Thickness((double)obj["Left"], (double)obj["Top"], (double)obj["Right"], (double)obj["Bottom"]);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject jsonObject = JObject.Load(reader);
                // The lengths of the row height and column width arrays set RowCount and ColCount
                // in the constructor.
                return new CS(
                    cellsPadding: ToThickness(jsonObject["CellsPaddingUnits"]),
                    rowHeights: jsonObject["RowHeightUnits"].Values<double>().ToArray(),
                    colWidths: jsonObject["ColWidthUnits"].Values<double>().ToArray(),
                    boundsInPixels: ToRect(jsonObject["BoundsInPixels"]),
                    padding: ToThickness(jsonObject["Padding"]),
                    boundsInUnits: ToRect(jsonObject["BoundsInUnits"]),
                    unitsInVisualXY: (bool)jsonObject["UnitsInVisualCoordinates"]);
            }

            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(CS);
            }
        }

        /// <summary>
        /// The container name fills the placeholder; for example "PitchZonesDefault" selects the
        /// resource ending in "ZonesData.PitchZonesDefault.json".
        /// </summary>
        private static string baseRes = "Synergy.Baseball.UIModel.HeatMap.ZonesData.{0}.json";

        public static ZonesContainer GetFromResources(string name)
        {
            return GetFromResources<ZonesContainer>(name);
        }

        public static string Serialize(ZonesContainer obj)
        {
            return Serialize<ZonesContainer>(obj);
        }

        static string Serialize<T>(T obj)
        {
            string json = null;

            using (var ms = new MemoryStream())
            using (var sw = new StreamWriter(ms))
            using (var writer = new JsonTextWriter(sw))
            {
                var ser = new JsonSerializer();
                ser.Formatting = Formatting.Indented;
                ser.Serialize(writer, obj);
                // Flushing pushes the writer's buffered text into the memory stream; without it
                // the read below could return a partial document.
                writer.Flush();

                // The stream sits at its end after writing, so it is rewound before reading the
                // text back.
                ms.Position = 0;
                using (var sr = new StreamReader(ms))
                    json = sr.ReadToEnd();
            }

            return json;
        }

        static T Deserialize<T>(string json)
        {
            T container = default(T);

            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            using (var sr = new StreamReader(ms))
            using (var reader = new JsonTextReader(sr))
            {
                var ser = new JsonSerializer();
                // Type names embedded in the JSON decide which concrete types are created.
                ser.TypeNameHandling = TypeNameHandling.Objects;
                ser.Converters.Add(new InputSettingsJsonConverter());
                container = ser.Deserialize<T>(reader);
            }

            return container;

        }

        static T GetFromResources<T>(string name)
        {
            // The resource must be embedded in the assembly that defines T, here the one holding
            // ZonesContainer.
            var asm = typeof(T).GetTypeInfo().Assembly;
            string res = string.Format(baseRes, name);


            T container = default(T);
            using (Stream stream = asm.GetManifestResourceStream(res))
            using (StreamReader reader = new StreamReader(stream))
            {
                container = Deserialize<T>(reader.ReadToEnd());
            }

            return container;
        }
    }
}
