/*
 * Packs an edit and its clips into a DataContext and unpacks it again. Build writes JSON plus the
 * runtime type name under a fixed key for each item. Resolve walks the metadata, resolves each
 * type name, checks it against the key, and deserializes. Unreadable or unexpected entries are
 * skipped silently.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using LanvaLix.Editor;

namespace Pelberia.Client.Communication.Model
{
    public class DataContextHelper
    {
        protected static readonly string KeyEditModel = "Edit";
        protected static readonly string KeyClipsModel = "Clips";

        /// <summary>
        /// Clips are added only when the sequence is non-null and non-empty; any other sequence is
        /// first copied to a list so that its recorded type is a concrete collection.
        /// </summary>
        public static DataContext Build(CustomerEdit edit, IEnumerable<CustomerClip> clips = null)
        {
            var result = new DataContext();
            Serialize(result, edit, KeyEditModel);

            if (clips != null && clips.Any())
            {
                Serialize(result, clips as ICollection<CustomerClip> ?? clips.ToList(), KeyClipsModel);
            }
            return result;
        }

        /// <summary>
        /// Lazy iterator: nothing is read until enumeration. Any exception for a key, such as an
        /// unresolvable type, a missing Data entry or bad JSON, is swallowed, and that key yields
        /// nothing.
        /// </summary>
        public static IEnumerable<object> Resolve(DataContext data)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings());

            foreach (var key in data.Metadata.Keys)
            {
                object output = null;
                try
                {
                    Type type = GetTypeEx(data.Metadata[key]);
                    if (IsExpectedType(key, type))
                    {
                        using (var reader = new StringReader(data.Data[key]))
                        {
                            output = serializer.Deserialize(reader, type);
                        }
                    }                    
                }
                catch
                {
                }

                if (output != null)
                {
                    yield return output;
                }
            }
        }

        /// <summary>
        /// Only "Edit" with a CustomerEdit-compatible type, or "Clips" with a type assignable to
        /// IEnumerable&lt;CustomerClip&gt;, passes; any other key is rejected.
        /// </summary>
        private static bool IsExpectedType(string key, Type type)
        {
            if (type == null)
            {
                return false;
            }
            if (key == KeyEditModel)
            {
                return typeof(CustomerEdit).IsAssignableFrom(type);
            }
            if (key == KeyClipsModel)
            {
                return typeof(IEnumerable<CustomerClip>).IsAssignableFrom(type);
            }
            return false;
        }

        /// <summary>
        /// Dictionary.Add throws if the key already exists, so each key can be written only once
        /// per context.
        /// </summary>
        private static void Serialize(DataContext context, object data,  string key)
        {
            var serializer = JsonSerializer.Create(new JsonSerializerSettings());

            var result = string.Empty;
            using (var sw = new StringWriter())
            {
                serializer.Serialize(sw, data);
                result = sw.ToString();
            }
            context.Data.Add(key, result);
            context.Metadata.Add(key, data.GetType().FullName);
        }

        /// <summary>
        /// Type.GetType only finds non-assembly-qualified names in the calling assembly and core
        /// library, so the fallback scans every loaded assembly, takes the first match, and returns
        /// null if none matches.
        /// </summary>
        public static Type GetTypeEx(string fullTypeName)
        {
            var type = Type.GetType(fullTypeName);
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(fullTypeName))
                        .FirstOrDefault(t => t != null);
            }
            return type;
        }
    }
}
