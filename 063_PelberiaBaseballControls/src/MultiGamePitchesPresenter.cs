using Pelberia.Baseball.Core.UIModel;

namespace Pelberia.Baseball.Controls;

/// <summary>
/// The presenter of the multi-game charts: their pitches are at-bat events grouped by heat-map
/// cell.
/// </summary>
public abstract class MultiGamePitchesPresenter : PitchesPresenterBase<IAtBatEventEx, HMPitchGroup>
{
    protected MultiGamePitchesPresenter()
        : base(true)
    {
    }
}
