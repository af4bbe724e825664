// The stand-in servers' data: named collections of JSON documents, held in memory. At start each collection is
// seeded from the JSON files of Data/ (each file an object whose properties are collection names, each an array of
// documents); what the programs post is added to them, and what they change or delete is changed or deleted there.
using Newtonsoft.Json.Linq;

namespace Pelberia.Servers;

public sealed class Store
{
    private readonly Dictionary<string, List<JObject>> collections = new(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, long> lastNumbers = new(StringComparer.OrdinalIgnoreCase);

    public object Gate { get; } = new();

    public static Store Load(string folder)
    {
        var store = new Store();
        foreach (var file in Directory.Exists(folder) ? Directory.GetFiles(folder, "*.json").OrderBy(f => f) : Enumerable.Empty<string>())
            foreach (var collection in JObject.Parse(File.ReadAllText(file)).Properties())
                store.Collection(collection.Name).AddRange(collection.Value.Children<JObject>());
        return store;
    }

    /// <summary>The documents of a collection (made empty on first use).</summary>
    public List<JObject> Collection(string name)
    {
        lock (Gate)
        {
            if (!collections.TryGetValue(name, out var list))
                collections[name] = list = new List<JObject>();
            return list;
        }
    }

    public IEnumerable<JObject> All(string name)
    {
        lock (Gate)
            return Collection(name).ToList();
    }

    public IEnumerable<JObject> Where(string name, Func<JObject, bool> predicate) => All(name).Where(predicate);

    public JObject Find(string name, object id, string idField = "Id")
    {
        var key = Convert.ToString(id);
        lock (Gate)
            return Collection(name).FirstOrDefault(d => string.Equals((string)d[idField], key, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>Stores a new document; one without an id gets the next number above any the collection holds or was
    /// given (so a deleted document's number is not given again) where its ids are numbers, else a new unique string.</summary>
    public JObject Add(string name, JObject document, string idField = "Id")
    {
        lock (Gate)
        {
            var list = Collection(name);
            var id = document[idField];
            if (id == null || id.Type == JTokenType.Null || (id.Type == JTokenType.String && string.IsNullOrEmpty((string)id))
                || (id.Type == JTokenType.Integer && (long)id == 0))
            {
                var numbers = list.Select(d => d[idField]).Where(t => t?.Type == JTokenType.Integer).Select(t => (long)t).ToList();
                if (lastNumbers.TryGetValue(name, out var last))
                    numbers.Add(last);
                document[idField] = numbers.Count > 0 || (list.Count == 0 && id?.Type == JTokenType.Integer)
                    ? new JValue(lastNumbers[name] = numbers.DefaultIfEmpty(0).Max() + 1)
                    : new JValue(Guid.NewGuid().ToString("N"));
            }
            list.Add(document);
            return document;
        }
    }

    /// <summary>Puts a document in the place of the stored one with its id; false where none has it.</summary>
    public bool Replace(string name, JObject document, string idField = "Id")
    {
        lock (Gate)
        {
            var list = Collection(name);
            var index = list.FindIndex(d => string.Equals((string)d[idField], (string)document[idField], StringComparison.OrdinalIgnoreCase));
            if (index < 0)
                return false;
            list[index] = document;
            return true;
        }
    }

    public bool Remove(string name, object id, string idField = "Id")
    {
        var key = Convert.ToString(id);
        lock (Gate)
            return Collection(name).RemoveAll(d => string.Equals((string)d[idField], key, StringComparison.OrdinalIgnoreCase)) > 0;
    }
}
