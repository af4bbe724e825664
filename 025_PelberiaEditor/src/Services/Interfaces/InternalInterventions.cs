/*
 * Interventions each have a kind and run asynchronously with a boolean result. A processor is
 * initialized with the user configuration service, set up with interventions, and returns a
 * sequence of kinds.
 */
using Pelberia.Editor.Model.Configuration;

namespace Pelberia.Editor.Services.Interfaces;

public interface IInternalIntervention
{
    InternalInterventionKind Kind { get; }

    Task<bool> Execute();
}

public interface IInternalInterventionsProcessor
{
    Task<IEnumerable<InternalInterventionKind>> ProcessInternalInterventions();
    void Init(IUserConfigurationService userConfigurationService);
    void Setup(IEnumerable<IInternalIntervention> interventions);
}
