/*
 * Abstract base for one report metric, holding a total and a per-game value. Subclasses choose
 * which value to show for a view option through GetValue.
 */
using System;

namespace TelvaRia.Core.ViewModels;

public abstract class ReportValueBase<TViewOption>
    where TViewOption: Enum
{
    public abstract double GetValue(TViewOption option);

    protected ReportValueBase(
        double total,
        double perGame)
    {
        Total = total;
        PerGame = perGame;
    }

    protected ReportValueBase(
        double total,
        int gamesPlayed)
    {
        Total = total;
        PerGame = CalculatePerGameValue(total, gamesPlayed);
    }

    public double Total { get; }

    public double PerGame { get; }

    private double CalculatePerGameValue(
        double total,
        int gamesPlayed)
    {
        // Zero games gives NaN instead of dividing; for example, a total of 30 over 4 games gives
        // 7.5.
        return gamesPlayed == 0 ? double.NaN : total / gamesPlayed;
    }
}
