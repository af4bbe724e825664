/*
 * Holds display settings for each culture (font family, filter summary length, report column
 * width) in a static table keyed by culture name, plus a default entry. GetFilterSummaryLength
 * looks up CultureInfo.CurrentCulture.Name, not the UI culture, and falls back to the default
 * length when that name is not in the table. The table and the default are built once, when the
 * type is first used.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Pelberia.Baseball.Model.Base.Localization
{
    public class LocalizationConfiguration
    {
        private const string DefaultFontFamily = "Arial";
        private const int DefaultMaxLength = 29;
        private const int DefaultReportColumnWidth = 50;

        /// <summary>
        /// Fallback for any culture name missing from Languages; its values are the same as the
        /// English entry.
        /// </summary>
        private static readonly LocalizationConfiguration DefaultLocalizationConfiguration =
            new LocalizationConfiguration
            {
                FontFamily = DefaultFontFamily,
                FilterSummaryLength = DefaultMaxLength,
                ReportColumnWidth = DefaultReportColumnWidth
            };

        private string FontFamily { get; set; }

        private int FilterSummaryLength { get; set; }

        private int ReportColumnWidth { get; set; }

        /// <summary>
        /// Keys use the default string comparer, so a lookup matches only the exact, case-sensitive
        /// culture name, for example "zh-Hant" but not "zh-TW".
        /// </summary>
        private static readonly Dictionary<string, LocalizationConfiguration> Languages =
            new Dictionary<string, LocalizationConfiguration>
            {
                [LocalizationCulture.English] = new LocalizationConfiguration
                {
                    FontFamily = DefaultFontFamily,
                    FilterSummaryLength = DefaultMaxLength,
                    ReportColumnWidth = DefaultReportColumnWidth
                },
                [LocalizationCulture.Japanese] = new LocalizationConfiguration
                {
                    FontFamily = "Yu Gothic UI",
                    FilterSummaryLength = 20,
                    ReportColumnWidth = DefaultReportColumnWidth
                },
                [LocalizationCulture.Spanish] = new LocalizationConfiguration
                {
                    FontFamily = DefaultFontFamily,
                    FilterSummaryLength = DefaultMaxLength,
                    ReportColumnWidth = DefaultReportColumnWidth
                },
                [LocalizationCulture.Korean] = new LocalizationConfiguration
                {
                    FontFamily = "Malgun Gothic",
                    FilterSummaryLength = 19,
                    ReportColumnWidth = DefaultReportColumnWidth
                },
                [LocalizationCulture.Chinese] = new LocalizationConfiguration
                {
                    FontFamily = "SimSun",
                    FilterSummaryLength = 19,
                    ReportColumnWidth = DefaultReportColumnWidth
                }
            };

        public static int GetFilterSummaryLength()
        {
            // On a miss, TryGetValue leaves the out variable null. For example, ja-JP yields 20,
            // while fr-FR misses, so the null-conditional gives null and the coalesce returns 29.
            Languages.TryGetValue(CultureInfo.CurrentCulture.Name, out LocalizationConfiguration localizationConfiguration);
            return localizationConfiguration?.FilterSummaryLength ?? DefaultLocalizationConfiguration.FilterSummaryLength;
        }
    }
}
