/*
 * Turns a source BatterInfo record into read-only batter mechanics tags, casting its hand and step
 * codes to enums and copying the stride flag.
 */
namespace Pelberia.Baseball.Model.MultiGame;

using Pelberia.Baseball.DataContracts.Source;
using Pelberia.Baseball.Model.Games;

public class BatterAdvanceTags : IReadOnlyBatterAdvancedTags
{
    public BatterAdvanceTags(BatterInfo batterInfo)
    {
        // A null record leaves every property at its default, so callers get empty tags instead of
        // an error.
        if (batterInfo != null)
        {
            this.BatterHandsPosition = (BatterHandsPosition)batterInfo.Hands;
            this.BatterLegKick = (BatterLegKick)batterInfo.Step;
            this.Stride = batterInfo.Stride;
        }
    }

    public IAtBatEvent Event { get; }
    
    public BatterHandsPosition BatterHandsPosition { get; }

    public BatterLegKick BatterLegKick { get; }

    public bool? Stride { get; }
}
