/*
 * Registers an observer of asset changes for an edit and returns a disposable registration.
 */
using Pelberia.Data;

namespace Pelberia.Editor.Infrastructure.Services.Content;

public interface ILiveVideoService
{
    IDisposable RegisterAssetsChangesObserver(CustomerEditState edit);
}
