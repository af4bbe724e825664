namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Represents a mutable numeric range with independently settable minimum and maximum values.
    /// </summary>
    /// <typeparam name="T">The numeric value type.</typeparam>
    public interface IRange<T> : IReadOnlyRange<T>
        where T : struct, IEquatable<T>, IComparable<T>
    {
        /// <summary>
        /// Redeclared with setters, hiding the read-only getters inherited from IReadOnlyRange.
        /// </summary>
        new T Minimum { get; set; }
        new T Maximum { get; set; }
    }
}
