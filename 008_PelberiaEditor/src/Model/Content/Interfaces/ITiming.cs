/*
 * Read-only optional start, end, in, out and duration times; null means the value is not set.
 */
namespace Pelberia.Editor.Model.Content.Interfaces;

public interface ITiming
{
    ulong? StartTime { get; }
    ulong? EndTime { get; }
    ulong? InPointTime { get; }
    ulong? OutPointTime { get; }
    ulong? Duration { get; }
}
