using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SynergyXR.ContentProcessingModule.Validation;

namespace SynergyXR.ContentProcessingModule.Analyzer
{
    /// <summary>
    /// One measured line of a report (e.g. "Memory usage", "12 MB") with the issues found on it.
    /// </summary>
    public class ReportEntry
    {
        public string Description;
        public string FormattedValue;
        public List<Issue> Issues = new List<Issue>();

        /// <summary>The worst severity among the issues; None without issues.</summary>
        public IssueSeverity AggregatedSeverity => Issues.Count == 0 ? IssueSeverity.None : Issues.Max(issue => issue.Severity);

        public Issue AddIssue(IssueSeverity severity, string description, string mitigation = null)
        {
            var issue = new Issue(severity, description, mitigation);
            Issues.Add(issue);
            return issue;
        }

        /// <summary>
        /// Compares the value with one limit and adds a warning when it fails the comparison
        /// (a "_Critical" comparison adds a critical issue). Without a value or a limit nothing is
        /// checked. The description may name the value as {0} and the limit as {1}.
        /// </summary>
        public Issue AddIssue(double? value, double? limit, ContentReport.CompareFunc compareFunc, string description,
            string mitigation = null, ContentReport.ReportStringFormat format = ContentReport.ReportStringFormat.Number)
        {
            if (value == null || limit == null || !Fails(value.Value, limit.Value, compareFunc))
            {
                return null;
            }
            var severity = IsCritical(compareFunc) ? IssueSeverity.Critical : IssueSeverity.Warning;
            return AddIssue(severity, Format(description, value.Value, limit.Value, format), mitigation);
        }

        /// <summary>
        /// Compares the value with a warning and an error limit: failing the error limit adds an
        /// error (critical for a "_Critical" comparison), else failing the warning limit a warning.
        /// </summary>
        public Issue AddIssue(double? value, WarningErrorValues<int?> limits, ContentReport.CompareFunc compareFunc, string description,
            string mitigation = null, ContentReport.ReportStringFormat format = ContentReport.ReportStringFormat.Number)
        {
            if (value == null || limits == null)
            {
                return null;
            }
            if (limits.Error != null && Fails(value.Value, limits.Error.Value, compareFunc))
            {
                var severity = IsCritical(compareFunc) ? IssueSeverity.Critical : IssueSeverity.Error;
                return AddIssue(severity, Format(description, value.Value, limits.Error.Value, format), mitigation);
            }
            if (limits.Warning != null && Fails(value.Value, limits.Warning.Value, compareFunc))
            {
                return AddIssue(IssueSeverity.Warning, Format(description, value.Value, limits.Warning.Value, format), mitigation);
            }
            return null;
        }

        private static bool Fails(double value, double limit, ContentReport.CompareFunc compareFunc)
        {
            switch (compareFunc)
            {
                case ContentReport.CompareFunc.GreaterThan:
                    return value > limit;
                case ContentReport.CompareFunc.GTOEQ_Critical:
                    return value >= limit;
                case ContentReport.CompareFunc.LessThan:
                    return value < limit;
                case ContentReport.CompareFunc.LTOEQ_Critical:
                    return value <= limit;
                default:
                    return false;
            }
        }

        private static bool IsCritical(ContentReport.CompareFunc compareFunc) =>
            compareFunc == ContentReport.CompareFunc.GTOEQ_Critical || compareFunc == ContentReport.CompareFunc.LTOEQ_Critical;

        private static string Format(string description, double value, double limit, ContentReport.ReportStringFormat format)
        {
            return string.Format(CultureInfo.InvariantCulture, description ?? "", FormatNumber(value, format), FormatNumber(limit, format));
        }

        private static string FormatNumber(double number, ContentReport.ReportStringFormat format)
        {
            return format == ContentReport.ReportStringFormat.Megabytes
                ? number.ToString("N0", CultureInfo.InvariantCulture) + " MB"
                : number.ToString("N0", CultureInfo.InvariantCulture);
        }

        public override string ToString() => $"{Description}: {FormattedValue} ({Issues.Count} issues)";
    }
}
