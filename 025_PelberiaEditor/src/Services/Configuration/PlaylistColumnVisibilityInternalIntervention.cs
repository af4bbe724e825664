/*
 * Base for interventions that force the visibility of named playlist grid columns in every stored
 * grid layout. Subclasses supply the Kind, the headers to match and the wanted visibility. Execute
 * reads each settings key that starts with the grid-visibility prefix as ConfigurationGridColumns,
 * sets the matching columns, and writes back only the layouts that changed. It returns true even
 * when no key matched or a value could not be read.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Model;
using Pelberia.Editor.Model.Configuration;
using static Pelberia.Editor.Model.Constants;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public abstract class PlaylistColumnVisibilityInternalIntervention(ISettings settings) : Interfaces.IInternalIntervention
{
    public abstract InternalInterventionKind Kind { get; }
    protected abstract string[] MatchingHeaders { get; }
    protected abstract bool RequestedVisibility { get; }

    public Task<bool> Execute()
    {
        Log.Logger.Debug("Internal intervention {Kind}", Kind);
        var prefix = Storage.ConfigurationGridVisibilityColumns;
        var keys = settings.GetKeys().Where(x => x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)).ToArray();
        foreach (var key in keys)
        {
            Log.Logger.Debug("Reading {Key}", key);
            if (settings.TryGetValue(key, out ConfigurationGridColumns config))
            {
                if (AdjustConfig(config))
                {
                    Log.Logger.Debug("Adjusting columns for {Key}", key);
                    settings.Set(key, config);
                }
                else
                {
                    Log.Logger.Debug("Adjustment columns for {Key} not needed", key);
                }
            }
            else
            {
                Log.Logger.Warning("Value for {Key} not found", key);
            }
        }

        return Task.FromResult(true);
    }

    private bool AdjustConfig(ConfigurationGridColumns config)
    {
        var changed = false;
        var matchingHeaders = MatchingHeaders;
        var requestedVisibility = RequestedVisibility;

        foreach (var column in config.Columns)
        {
            // Header matching ignores case, so a header of "in point" matches "In Point". Columns
            // whose Header is not a string are skipped.
            if (column.Header is string header && matchingHeaders.Any(x => x.Equals(header, StringComparison.OrdinalIgnoreCase)))
            {
                // Only visibility can be changed here.
                if (column.IsVisible != requestedVisibility)
                {
                    column.IsVisible = requestedVisibility;
                    changed = true;
                }
            }
        }

        // True only if at least one column's visibility actually changed, so layouts that already
        // match are not rewritten.
        return changed;
    }
}
