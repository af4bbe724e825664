/*
 * Runs an action for a hot key and returns a flag; high-priority handling defaults to false and
 * priority to zero.
 */
using Pelberia.Client.Skia.Services;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Model.Interfaces;

public interface IAppActionTarget
{
    bool Execute(ActionKeys action, HotKey key);

    bool ExecuteHighPriority(ActionKeys action, HotKey key) => false;

    int GetPriorityIndex() => 0;
}
