/*
 * Registers a disposable live game observer for an edit and reads or sets completion by an
 * unsigned game id.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Services.Content;

public interface ILiveGameService
{
    IDisposable RegisterLiveGameObserver(CustomerEditState edit);
    /// <summary>
    /// Returns bool?, so a third answer beside complete and not complete is possible.
    /// </summary>
    bool? IsGameComplete(uint gameIid);
    void SetGameCompleted(uint gameIid);
}
