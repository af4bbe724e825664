/*
 * Wraps a typed payload with an id and a name, and converts it to and from an
 * ApplicationDataEntity whose Data field holds the payload as JSON text. Saving stores an empty
 * string when Data equals the type's default value. Loading deserializes only non-empty text, so
 * empty text comes back as the default. A nested loader carries the flag that decides whether
 * deserialization errors are logged and swallowed or left to propagate.
 */
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Pelberia.Data.Entities;

namespace Pelberia.Editor.Services.Configuration;

public class StorageEntity<TData> {
    /// <summary>
    /// Shared sentinel; since IsEmpty compares names, any entity named "Empty" also counts as
    /// empty.
    /// </summary>
    public static readonly StorageEntity<TData> Empty = new StorageEntity<TData> { Name = "Empty" };

    public string Id { get; set; }

    public string Name { get; set; }

    public TData Data { get; set; }

    public static StorageEntity<TData> FromApplicationEntity(ApplicationDataEntity appData, bool ignoreJsonErrors) {
        return new StorageEntityLoader { IgnoreErrors = ignoreJsonErrors }.LoadFromApplicationEntity(appData);
    }

    public ApplicationDataEntity ToApplicationDataEntity() {
        // For a value type such as int, a Data of 0 equals default and is stored as an empty
        // string, which reloads as 0.
        var strs = !EqualityComparer<TData>.Default.Equals(Data, default) ? JToken.FromObject(Data).ToString() : string.Empty;
        return new ApplicationDataEntity { AppStorageId = Id, Name = Name, Data = strs };
    }

    /// <summary>
    /// True when the name matches the sentinel's or the payload is null.
    /// </summary>
    public bool IsEmpty => Name == Empty.Name || Data == null;
    private class StorageEntityLoader {
        public bool IgnoreErrors { get; set; }

        public StorageEntity<TData> LoadFromApplicationEntity(ApplicationDataEntity appData) {
            TData _data;
            _data = default(TData);
            if (!string.IsNullOrEmpty(appData.Data)) {
                JsonSerializer _jsonSerializer = new JsonSerializer();
                using (var stringReader = new StringReader(appData.Data)) {
                    using (var _reader = new JsonTextReader(stringReader)) {
                        // The handler is attached before Deserialize, so it receives every error
                        // raised during this read.
                        _jsonSerializer.Error += Serializer_Error;
                        _data = _jsonSerializer.Deserialize<TData>(_reader);
                    }
                }
            }
            return new StorageEntity<TData> { Id = appData.AppStorageId, Name = appData.Name, Data = _data };
        }

        private void Serializer_Error(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e) {
            // When errors are not ignored, Handled stays false and the serializer throws the error
            // to the caller.
            if (!IgnoreErrors) return;
            Log.Error(e.ErrorContext.Error, "Ignored error during deserialization of storage data.");
            e.ErrorContext.Handled = true;
        }
    }
}
