using System.Collections.Immutable;

namespace Pelberia.Editor.Model.Configuration;

/// <summary>
/// The internal interventions (one-off fixes of stored settings) already applied for this user, so
/// each runs once.
/// </summary>
public class InternalInterventionsOptions : OptionsBase<InternalInterventionsOptions>
{
    public ImmutableHashSet<InternalInterventionKind>? InternalInterventions { get; set; }

    public bool HasIntervention(InternalInterventionKind kind) => InternalInterventions?.Contains(kind) == true;

    public void AddIntervention(InternalInterventionKind kind)
        => InternalInterventions = (InternalInterventions ?? ImmutableHashSet<InternalInterventionKind>.Empty).Add(kind);

    public string AppliedInterventions() => string.Join(", ", InternalInterventions ?? Enumerable.Empty<InternalInterventionKind>());
}
