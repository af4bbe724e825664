namespace Pelberia.Baseball.Model
{
    /// <summary>
    /// Represents a read-only numeric range with minimum and maximum bounds.
    /// </summary>
    /// <typeparam name="T">The numeric value type.</typeparam>
    public interface IReadOnlyRange<T> where T : struct, IEquatable<T>, IComparable<T>
    {
        /// <summary>
        /// Gets the minimum value of the range.
        /// </summary>
        T Minimum { get; }
        /// <summary>
        /// Gets the maximum value of the range.
        /// </summary>
        T Maximum { get; }
    }
}
