/*
 * Formats a leaderboard value for display, picking the per-game or the total figure according to
 * the possession option bound beside it.
 */
using Avalonia.Data.Converters;
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Model.Extensions;
using System.Collections.Generic;
using System.Globalization;

namespace TelvaRia.App.Converters
{
    public class LeaderboardsValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Applies only to the per-game figure; totals use plain ToString.
        /// </summary>
        public string PerGameFormat { get; set; } = "N1";
        public string NanString { get; } = "-";


        public object Convert(IList<object?> values, System.Type targetType, object? parameter, CultureInfo culture)
        {
            // Expects exactly two values, the value first and the option second; any other shape
            // yields null.
            if (values is not { Count: 2 } ||
                values[0] is not LeaderboardsValue leaderboardsValue ||
                values[1] is not PossessionOptions possessionOptions)
            {
                return null;
            }

            // Only PerGamePossessions selects the formatted per-game figure; every other option
            // falls through to Total.
            return possessionOptions == PossessionOptions.PerGamePossessions
                ? leaderboardsValue.PerGame.ToString(PerGameFormat, NanString)
                : leaderboardsValue.Total.ToString();
        }
    }
}
