/*
 * Exposes one payload-free state message for the main menu's add-new action.
 */
using Pelberia.Common;

namespace Pelberia.Baseball.Core.Services;

public interface IMainMenuStateProvider
{
    IStateMessage AddNew { get; }
}
