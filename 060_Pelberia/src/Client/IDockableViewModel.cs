/*
 * Exposes whether a view model is currently docked, as read-only state.
 */
namespace Pelberia.Client;

public interface IDockableViewModel
{
    bool IsDocked { get; }
}
