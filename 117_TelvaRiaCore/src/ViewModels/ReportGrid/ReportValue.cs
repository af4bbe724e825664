/*
 * Report cell value that can be shown as a total, per game or per 100 possessions, chosen by the
 * view option.
 */
namespace TelvaRia.Core.ViewModels.ReportGrid;

public class ReportValue : ReportValueBase<ReportsViewOption>
{
    public ReportValue(double total, double perGame, double perPossessions100) : base(total, perGame)
    {
        PerPossessions100 = perPossessions100;
    }

    public ReportValue(double total, int gamesPlayed, int possessions) : base(total, gamesPlayed)
    {
        PerPossessions100 = CalculatePerPossessions100(total, possessions);
    }

    public double PerPossessions100 { get; }

    /// <summary>
    /// Any option not listed here falls back to the total.
    /// </summary>
    public override double GetValue(ReportsViewOption option) =>
        option switch
        {
            ReportsViewOption.Totals => Total,
            ReportsViewOption.PerGame => PerGame,
            ReportsViewOption.PerPossessions100 => PerPossessions100,
            _ => Total
        };

    /// <summary>
    /// For example, 30 over 60 possessions gives 50; zero possessions gives NaN instead of dividing
    /// by zero.
    /// </summary>
    private double CalculatePerPossessions100(double total, int possessions)
    {
        return possessions != 0 ? total / possessions * 100d : double.NaN;
    }
}
