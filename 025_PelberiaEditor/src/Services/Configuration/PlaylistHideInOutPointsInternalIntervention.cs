/*
 * Hides the In Point and Out Point playlist columns in all stored grid layouts, using this class's
 * own Kind.
 */
using Pelberia.Editor.Model.Configuration;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.Services.Configuration;

public class PlaylistHideInOutPointsInternalIntervention(ISettings settings)
    : PlaylistColumnVisibilityInternalIntervention(settings)
{
    public override InternalInterventionKind Kind => InternalInterventionKind.PlaylistHideInOutPoints;
    protected override string[] MatchingHeaders => ["In Point", "Out Point"];
    protected override bool RequestedVisibility => false;
}
