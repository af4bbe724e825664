/*
 * Turns documents into (id, JSON) pairs for storage and turns stored JSON streams back into typed
 * documents, with one Newtonsoft.Json setting set shared by both directions. Batches run through
 * Parallel.For with at most four workers, and each worker writes only its own slot of a
 * preallocated array, so the output order matches the input order. Ids come from one shared
 * IdSelector. TypeNameHandling.Auto writes a type name only where the runtime type differs from
 * the declared one, so polymorphic members can be read back.
 */
using Pelberia.Data.OfflineSupport;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Pelberia.Data.Local.Sqlite;

public static class SerializeHelper
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        Formatting = Formatting.None,
        TypeNameHandling = TypeNameHandling.Auto,
        NullValueHandling = NullValueHandling.Ignore
    };

    private static readonly JsonSerializer Serializer = JsonSerializer.Create(Settings);

    private static readonly IdSelector IdSelector = new();

    public static (string, string)[] SerializeDocuments<T>(IEnumerable<T> documents)
    {
        // A list is indexed directly, and any other sequence is materialised once so Parallel.For
        // can index it.
        if (documents is IReadOnlyList<T> list)
            return SerializeDocuments(list);

        return SerializeDocuments(documents.ToArray());
    }

    public static (string, string)[] SerializeDocuments<T>(IReadOnlyList<T> documents)
    {
        if (documents.Count == 0)
            return Array.Empty<(string, string)>();

        var results = new (string, string)[documents.Count];
        // Each iteration writes a distinct index of results, so the array needs no locking.
        Parallel.For(0, documents.Count, new ParallelOptions { MaxDegreeOfParallelism = 4 }, i =>
        {
            results[i] = SerializeEntry(documents[i]);
        });

        return results;
    }

    public static TDoc DeserializeDocument<TDoc>(Stream json)
    {
        // Takes ownership of the stream and disposes it after reading, so callers must not reuse
        // it.
        using (json)
        using (var sr = new StreamReader(json, System.Text.Encoding.UTF8))
        using (var jTextReader = new JsonTextReader(sr))
        {
            return Serializer.Deserialize<TDoc>(jTextReader)!;
        }
    }

    public static TDoc[] DeserializeDocuments<TDoc>(IList<Stream> jsonDocuments)
    {
        if (jsonDocuments.Count == 0)
            return Array.Empty<TDoc>();

        var results = new TDoc[jsonDocuments.Count];
        Parallel.For(0, jsonDocuments.Count, new ParallelOptions { MaxDegreeOfParallelism = 4 }, i =>
        {
            // Each stream is disposed as soon as its own document has been read.
            using (var json = jsonDocuments[i])
            using (var sr = new StreamReader(json, System.Text.Encoding.UTF8))
            using (var jTextReader = new JsonTextReader(sr))
            {
                results[i] = Serializer.Deserialize<TDoc>(jTextReader)!;
            }
        });

        return results;
    }

    private static (string, string) SerializeEntry<T>(T document)
    {
        var id = IdSelector.GetIdFromEntity(document);
        // NullValueHandling.Ignore leaves null properties out of the stored JSON entirely.
        var json = JsonConvert.SerializeObject(document, Settings);
        return (id, json);
    }
}
