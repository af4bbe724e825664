/*
 * Runs one-time corrective steps, called interventions, against user configuration, and identifies
 * each one by its Kind. Init must supply the configuration service before
 * ProcessInternalInterventions runs. Until Setup is called, the set of interventions is empty.
 * Processing executes each intervention whose Kind is not yet recorded in the options. A true
 * result records that Kind, and the options are saved once at the end if anything was recorded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Serilog;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public class InternalInterventionsProcessor : Interfaces.IInternalInterventionsProcessor
{
    private IUserConfigurationService _userConfigurationService;
    private Dictionary<Model.Configuration.InternalInterventionKind, IInternalIntervention> _interventions = new ();

    public void Init(IUserConfigurationService userConfigurationService)
    {
        _userConfigurationService = userConfigurationService ?? throw new ArgumentNullException(nameof(userConfigurationService));
    }

    public IEnumerable<Model.Configuration.InternalInterventionKind> KnownInterventions => _interventions.Keys;

    public void Setup(IEnumerable<IInternalIntervention> interventions)
    {
        if (interventions == null) throw new ArgumentNullException(nameof(interventions));

        try
        {
            // ToDictionary throws ArgumentException on a repeated Kind. The field is assigned only
            // after the whole conversion succeeds, so a failed Setup keeps the previous set.
            var interventionsAsDic = interventions.ToDictionary(x => x.Kind, x => x);
            _interventions = interventionsAsDic;
        }
        catch (ArgumentException ae)
        {
            throw new ArgumentException("Collection of interventions must have unique values of Kind", nameof(interventions), ae);
        }
    }

    public async Task<IEnumerable<Model.Configuration.InternalInterventionKind>> ProcessInternalInterventions()
    {
        var currentOptions = _userConfigurationService.Options.Current;
        Log.Logger.Debug("Known internal interventions={KnownInterventions}", KnownInterventions.ToJoinedString());
        Log.Logger.Information("Applied internal interventions={AppliedInterventions}", currentOptions.InternalInterventionsOptions.AppliedInterventions());

        var executedInterventions = new List<Model.Configuration.InternalInterventionKind>();
        var changed = false;
        foreach (var intervention in _interventions)
        {
            if (!currentOptions.InternalInterventionsOptions.HasIntervention(intervention.Key))
            {
                try
                {
                    // The Kind is added to the returned list before it runs, so the list also
                    // includes interventions that returned false or threw.
                    executedInterventions.Add(intervention.Key);
                    if (await intervention.Value.Execute())
                    {
                        currentOptions.Update(x => { x.AddIntervention(intervention.Key); });
                        changed = true;
                    }
                }
                catch (Exception ex)
                {
                    // A failure is logged and skipped, and the Kind stays unrecorded, so a later
                    // call will try it again.
                    Log.Logger.Error(ex, "Error while applying internal intervention {InterventionKey}", intervention.Key);
                }
            }
        }

        // The options are saved only once, and only when at least one intervention returned true.
        if (changed)
        {
            Log.Logger.Information("Saving changes by internal interventions");
            await _userConfigurationService.Save();
        }

        return executedInterventions;
    }
}
