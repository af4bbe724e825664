/*
 * Pitch-delivery report rows; OVERALL is 0 and so is the default row.
 */
using Pelberia.Baseball.Model.Games;
namespace Pelberia.Baseball.Model.DataPanel;
public enum PitchDeliveryRow
{
    OVERALL,

    PitchDelivery,
    MoundPosition,
    SlideStepOrLegKick,
    ArmReleaseAngle,
}
