namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Represents a numeric range whose minimum and maximum are derived from an underlying parent range.
    /// </summary>
    /// <typeparam name="T">The numeric value type.</typeparam>
    public interface IChildRange<T> : IRange<T>
        where T : struct, IEquatable<T>, IComparable<T>
    {
        /// <summary>
        /// Gets the parent range that owns the current child range.
        /// </summary>
        IReadOnlyRange<T> Parent { get; }
    }
}
