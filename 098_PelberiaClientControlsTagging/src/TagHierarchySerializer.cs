/*
 * Turns any object graph into indented JSON with Newtonsoft.Json. A private converter reduces
 * every TagHierarchyViewModel found in the graph to an object holding only its Name. Reading JSON
 * back is not supported.
 */
using System;
using System.IO;
using System.Text;
using DynamicData;
using DynamicData.Binding;
using Newtonsoft.Json;
using ReactiveUI;
using Pelberia.Client.Controls.Tagging;
using Pelberia.Client.Controls.Tagging.Hierarchy;
using Pelberia.Client.Controls.Tagging.ViewModels;

namespace Pelberia.Client.Controls.Tagging
{
    public class TagHierarchySerializer
    {
        public string Serialize(object taggingRelatedObject)
        {
            var sb = new StringBuilder();
            using (var sw = new StringWriter(sb))
            {
                var serializer = new JsonSerializer
                {
                    Formatting = Newtonsoft.Json.Formatting.Indented
                };
                // The converter is registered before Serialize runs, so TagHierarchyViewModel
                // instances nested anywhere in the graph go through it and not through default
                // reflection.
                serializer.Converters.Add(new TagHierarchyConverter());
                serializer.Serialize(sw, taggingRelatedObject);
                // The text is taken before the StringWriter is disposed, and the StringBuilder
                // stays valid afterwards.
                return sb.ToString();
            }
        }

        /// <summary>
        /// Custom serialization strategy to store only needed properties
        /// </summary>
        private class TagHierarchyConverter : JsonConverter<TagHierarchyViewModel>
        {
            /// <summary>
            /// Deserializing throws NotSupportedException, so this converter only works for
            /// writing.
            /// </summary>
            public override TagHierarchyViewModel? ReadJson(JsonReader reader, Type objectType, TagHierarchyViewModel? existingValue, bool hasExistingValue, JsonSerializer serializer) => throw new NotSupportedException();

            public override void WriteJson(JsonWriter writer, TagHierarchyViewModel? value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                // nameof yields the literal "Name", so each view model is written as {"Name":
                // value} and every other property is dropped.
                writer.WritePropertyName(nameof(value.Name));
                writer.WriteValue(value.Name);
                writer.WriteEndObject();
            }
        }
    }
}
