/*
 * Minimum and maximum bounds for a generic value; as a struct it is copied on assignment.
 */
namespace LanvaLix.Basketball.Courts
{
    public struct ValuesRange<T>
    {
        public T MinValue { get; set; }

        public T MaxValue { get; set; }
    }
}
