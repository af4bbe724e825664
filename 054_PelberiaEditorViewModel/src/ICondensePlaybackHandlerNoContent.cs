/*
 * Condense playback keyed by edit id strings; a Set overload accepts start-late milliseconds, and
 * GetCondensePlayback returns a nullable int.
 */
using ReactiveUI;

namespace Pelberia.Editor.ViewModel;

public interface ICondensePlaybackHandlerNoContent
{
    bool HasCondensePlayback(string editId);
    int? GetCondensePlayback(string editId);
    bool Set(string editId);
    bool Set(string editId, int startLateMilliseconds);
    bool Unset(string editId);
    bool CanSetCondensePlayback();
}
