/*
 * Clears the alternate hotkey of the SetNewOutPoint action when that key is the right square
 * bracket, and stores the change through AddOrUpdate. Any other alternate key is left unchanged.
 * Every path returns true, including when the action is missing or needs no change. The processor
 * therefore records this intervention as applied in every such case, and later runs skip it.
 */
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Model.Interfaces;
using Pelberia.Editor.Services.Interfaces;
using Key = Pelberia.Client.Skia.Services.Key;

namespace Pelberia.Editor.Services.Configuration;

public class RemoveRightBracketAlternateKeyFromSetTrimOutInternalIntervention(IAppActionService appActionService)
    : IInternalIntervention
{
    public InternalInterventionKind Kind => InternalInterventionKind.RemoveRightBracketFromSetTrimOut;

    public Task<bool> Execute()
    {
        Log.Logger.Debug("Internal intervention {Kind}", Kind);

        var action = appActionService.Actions.FirstOrDefault(x => x.ActionKey == ActionKeys.SetNewOutPoint);
        if (action == null)
        {
            Log.Logger.Information("Internal intervention {Kind}: SetNewOutPoint not found", Kind);
            return Task.FromResult(true);
        }

        if (action.AlternativeKey != Key.RightSquareBracket)
        {
            Log.Logger.Information("Internal intervention {Kind}: SetNewOutPoint did not use ] as alternate key", Kind);
            return Task.FromResult(true);
        }

        action.AlternativeKey = Client.Skia.Services.HotKey.None;
        appActionService.Actions.AddOrUpdate(action);
        Log.Logger.Information("Internal intervention {Kind}: SetNewOutPoint removed ] from alternate key", Kind);
        return Task.FromResult(true);
    }
}
