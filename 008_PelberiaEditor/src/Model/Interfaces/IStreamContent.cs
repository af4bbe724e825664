/*
 * Optional start and end times of stream content.
 */
namespace Pelberia.Editor.Model.Interfaces;

public interface IStreamContent
{
    ulong? StartTime { get; }
    ulong? EndTime { get; }
}
