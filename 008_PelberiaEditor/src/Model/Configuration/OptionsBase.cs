using System.ComponentModel;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// Base of each group of user options: the schema version that migrations step up, a shallow Clone
/// that groups deepen for their lists, and changed copies made through With.
/// </summary>
public abstract class OptionsBase<T> : ICloneable, IVersionable where T : OptionsBase<T>, new()
{
    /// <summary>
    /// The schema version the options were stored with.
    /// </summary>
    public ushort Version { get; set; }

    /// <summary>
    /// The schema version this code writes; a group that migrates raises it.
    /// </summary>
    public virtual ushort LatestVersion => 1;

    /// <summary>
    /// New options with each property's DefaultValue set, at the latest version.
    /// </summary>
    public static T NewWithDefaults()
    {
        var options = new T();
        foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(options))
        {
            if (!property.IsReadOnly && property.Attributes[typeof(DefaultValueAttribute)] is DefaultValueAttribute defaultValue)
            {
                property.SetValue(options, defaultValue.Value);
            }
        }
        options.Version = options.LatestVersion;
        return options;
    }

    public void PresetLatestVersion() => Version = LatestVersion;

    public virtual object Clone() => MemberwiseClone();

    /// <summary>
    /// A copy with the action applied; these options stay as they are.
    /// </summary>
    public T With(Action<T> action)
    {
        var copy = (T)Clone();
        action(copy);
        return copy;
    }

    /// <summary>
    /// Whether the copy made with the action equals these options, by the group's Equals.
    /// </summary>
    public bool EqualsWith(Action<T> action) => Equals(With(action));
}
