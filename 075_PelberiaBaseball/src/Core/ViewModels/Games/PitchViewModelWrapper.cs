/*
 * Pairs a pitch view model with a presentation type; Model is null without one.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Games;

public class PitchViewModelWrapper
{
    public PitchViewModel PitchViewModel { get; set; }

    public Pitch Model => PitchViewModel?.Model;

    public PitchPresentationType PitchPresentationType { get; set; }
}
