using Newtonsoft.Json;

namespace Pelberia.Data;

/// <summary>
/// The client-side state of one API model: the model as Data, a transient id that tells this
/// state apart while it lives (also before the model has a server id), and the version the
/// versioner keeps. Two states are equal when they hold the same data.
/// </summary>
public abstract class ModelState<T> : IModelState where T : class
{
    private static readonly JsonSerializerSettings CloneSettings = new() { TypeNameHandling = TypeNameHandling.Auto };

    protected ModelState(T data)
    {
        Data = data;
    }

    public T Data { get; }

    public Guid TransientId { get; private set; } = Guid.NewGuid();

    public uint Version { get; set; }

    /// <summary>
    /// A copy of this state over a deep copy of its data, with a transient id of its own, except that an
    /// edit's copy without resetIds keeps it (each view of an edit's pane holds such a copy, and the
    /// pane's close looks its temp edit up by that id; a clip's copy is registered for media sync by its
    /// own). With resetIds the copy's model (a clip's customer clip) drops its server id, so it is saved
    /// as a new model.
    /// </summary>
    public ModelState<T> Clone(bool resetIds)
    {
        var data = JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(Data, CloneSettings), CloneSettings);
        // A clip's record is the customer clip it holds.
        if (resetIds && (data as LanvaLix.IDocument ?? (data as LanvaLix.Editor.EditorClip)?.CustomerClip) is { } entity)
        {
            entity.Id = null;
        }

        var clone = (ModelState<T>)Activator.CreateInstance(GetType(), data);
        clone.Version = resetIds ? 0 : Version;
        if (!resetIds && this is CustomerEditState)
        {
            clone.TransientId = TransientId;
        }

        CopyClientStateTo(clone);
        return clone;
    }

    /// <summary>What a state keeps beside its data (none here) goes to its copy.</summary>
    protected virtual void CopyClientStateTo(ModelState<T> clone)
    {
    }

    /// <summary>
    /// Takes over the data and version of another state of the same model unless it is older;
    /// returns whether the data changed.
    /// </summary>
    public bool Update(ModelState<T> other)
    {
        if (other == null || ReferenceEquals(other, this) || other.Version < Version)
        {
            return false;
        }

        var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto, ObjectCreationHandling = ObjectCreationHandling.Replace };
        var json = JsonConvert.SerializeObject(other.Data, settings);
        var changed = json != JsonConvert.SerializeObject(Data, settings);
        if (changed)
        {
            JsonConvert.PopulateObject(json, Data, settings);
        }

        Version = other.Version;
        return changed;
    }

    public override bool Equals(object? obj)
    {
        return obj is ModelState<T> other && Equals(Data, other.Data);
    }

    public override int GetHashCode()
    {
        return Data?.GetHashCode() ?? 0;
    }
}
