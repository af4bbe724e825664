/*
 * Immutable possession figures for one play type; Empty has no id, zero possessions and
 * percentage, and NaN Ppp.
 */
namespace TelvaRia.Model.Reporting;

public class PlayTypeStat(PossessionReportId? id, int possessions, double possessionPercentage, double ppp)
{
    public PossessionReportId? Id { get; } = id;
    public int Possessions { get; } = possessions;
    public double PossessionPercentage { get; } = possessionPercentage;
    public double Ppp { get; } = ppp;

    public static PlayTypeStat Empty { get; } = new(null, 0, 0, double.NaN);
}
