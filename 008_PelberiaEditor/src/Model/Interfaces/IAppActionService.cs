/*
 * Maps action keys to hotkeys and routes each executed action to the targets registered for it.
 */
using System.Collections.Generic;
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Model.Interfaces;

public interface IAppActionService
{
    AppActionLayout Actions { get; }
    AppActionLayout SystemActions { get; }

    IEnumerable<HotKey> GetAssignedHotKeys();

    /// <summary>
    /// Both execute methods return a bool, so a caller can tell whether the action was handled for
    /// the given key.
    /// </summary>
    bool ExecuteHighPriority(ActionKeys action, HotKey key);
    bool Execute(ActionKeys action, HotKey key);

    /// <summary>
    /// Omitting actions passes null, which leaves it to the implementer to decide which actions a
    /// target is registered or unregistered for.
    /// </summary>
    void Register(IAppActionTarget target, IEnumerable<ActionKeys> actions = null);
    void Unregister(IAppActionTarget target, IEnumerable<ActionKeys> actions = null);
}
