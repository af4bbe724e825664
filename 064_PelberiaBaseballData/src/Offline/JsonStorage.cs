using Newtonsoft.Json;

namespace Pelberia.Baseball.Data.Offline;

/// <summary>
/// Minimal sync JSON file I/O helper for use during service bootstrap,
/// before the async local database infrastructure is available.
/// </summary>
public static class JsonStorage
{
    /// <summary>
    /// Reads and deserializes a JSON file. Returns default if the file doesn't exist.
    /// </summary>
    public static T? Read<T>(string filePath)
    {
        // A missing file yields default instead of throwing.
        if (!File.Exists(filePath)) return default;

        using var reader = File.OpenText(filePath);
        var serializer = new JsonSerializer();
        return (T?)serializer.Deserialize(reader, typeof(T));
    }

    /// <summary>
    /// Serializes data and writes it to a JSON file.
    /// </summary>
    public static void Save(string filePath, object data)
    {
        var directory = Path.GetDirectoryName(filePath)!;
        // Creates any missing parent folders before the file is opened.
        Directory.CreateDirectory(directory!);

        var serializer = new JsonSerializer();
        // FileMode.Create truncates an existing file before writing. A failure partway through
        // leaves it incomplete.
        using var stream = File.Open(filePath, FileMode.Create, FileAccess.Write);
        using var streamWriter = new StreamWriter(stream);
        // Declaration order makes disposal flush the JSON writer, then the stream writer, then the
        // file.
        using var writer = new JsonTextWriter(streamWriter);

        serializer.Serialize(writer, data);
    }
}
