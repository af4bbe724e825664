/*
 * Contract for an object whose stack trace text can be read and set.
 */
namespace Pelberia.Editor.Infrastructure.Events;

public interface IStackTrace
{
    string StackTrace { get; set; }
}
