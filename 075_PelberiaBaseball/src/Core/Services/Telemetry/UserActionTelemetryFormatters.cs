/*
 * Converts video quality, report filter modes, saved-report tabs and practice session types into
 * the strings sent with user action telemetry. A set of reports is summarized as an empty string,
 * the single localized mode name, or "Multiple".
 */
using System.Collections.Generic;
using System.Linq;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.Persistance;
using Pelberia.Baseball.Model.Practice;
using Pelberia.Baseball.Resources;
using Pelberia.Baseball.Video;
using Pelberia.Baseball.Core.Services.Telemetry;

namespace Pelberia.Baseball.Core.Services.Telemetry;

public static class UserActionTelemetryFormatters
{
    public static string FormatVideoQuality(VideoQuality quality)
    {
        // Uses the lowercased enum name with the invariant culture, so the value does not depend
        // on the user's culture.
        return quality.ToString().ToLowerInvariant();
    }

    /// <summary>Localized display name of the report type.</summary>
    public static string FormatReportType(DataFilterMode mode)
    {
        return EnumLocalization.GetName(mode);
    }

    public static string FormatReportTypes(IEnumerable<Report> reports)
    {
        // Counts distinct modes, so three reports that share one mode give that mode's name, not
        // "Multiple".
        var modes = reports.Select(r => r.DataFilterMode).Distinct().ToArray();

        var result = modes.Length switch
        {
            0 => string.Empty,
            1 => FormatReportType(modes[0]),
            _ => "Multiple"
        };
        
        return result;
    }

    public static string FormatSavedReportsTab(bool isMyReportTab)
    {
        return isMyReportTab ? "My" : "Shared";
    }

    public static string FormatOpenReportContext(bool isMyReportTab, IEnumerable<Report> reports)
    {
        // Unlike FormatReportTypes, this counts reports rather than distinct modes, so two reports
        // of the same mode give "Multiple". Results look like "My/Multiple", or "Shared/" when
        // there are no reports.
        var reportTypes = reports as Report[] ?? reports.ToArray();
        var reportType = reportTypes.Length switch
        {
            0 => string.Empty,
            1 => FormatReportType(reportTypes[0].DataFilterMode),
            _ => "Multiple"
        };

        return FormatSavedReportsTab(isMyReportTab) + "/" + reportType;
    }

    public static string FormatPracticeSessionType(PracticeSessionType practiceType)
    {
        // The four session types are sent under these names; unlisted types use the enum name.
        return practiceType switch
        {
            PracticeSessionType.SimGame => "SimGame",
            PracticeSessionType.BattingPractice => "BattingPractice",
            PracticeSessionType.Bullpen => "Bullpen",
            PracticeSessionType.TrainingWorkout => "TrainingWorkout",
            _ => practiceType.ToString()
        };
    }
}
