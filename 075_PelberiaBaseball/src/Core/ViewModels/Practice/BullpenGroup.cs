/*
 * Holds three values fixed at construction, a pitcher, that pitcher's appearance number and a
 * pitch count, with no setters to change them.
 */
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Core.ViewModels.Practice;

public class BullpenGroup
{
    public BullpenGroup(int pitcherAppearance, Player pitcher, int pitchCount)
    {
        PitcherAppearance = pitcherAppearance;
        Pitcher = pitcher;
        PitchCount = pitchCount;
    }

    public int PitcherAppearance { get; }

    public Player Pitcher { get; }

    public int PitchCount { get; }
}
