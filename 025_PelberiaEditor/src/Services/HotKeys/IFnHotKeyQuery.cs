/*
 * Returns the target custom edit id for an action key as a DynamicData Optional, so a missing
 * target is explicit.
 */
using DynamicData.Kernel;
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.HotKeys;

public interface IFnHotKeyQuery
{
    Optional<string> GetTargetCustomEditId(ActionKeys key);
}
