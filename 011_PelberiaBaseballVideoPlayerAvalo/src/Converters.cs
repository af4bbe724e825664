using System;
using System.Linq;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Pelberia.Controls.Converters;

namespace Pelberia.Baseball.VideoPlayer.Avalonia
{
    public class Converters
    {
        /// <summary>
        /// Inputs are bound in order: [0] total duration, [1] current position. Output is negated
        /// remaining time, e.g. max 3:00, cur 1:10 gives "-01:50".
        /// </summary>
        public static IMultiValueConverter RemainingTimeConverter { get; } = new FuncMultiValueConverter<object, string>(inputs =>
        {
            var values = inputs.ToList();
            if (values[0] is TimeSpan && values[1] is TimeSpan)
            {
                var max = (TimeSpan) values[0];
                var cur = (TimeSpan) values[1];

                var timeSpan = max - cur;
                // Clamp so a position past the end shows zero rather than a negative span.
                if (timeSpan < TimeSpan.Zero) timeSpan = TimeSpan.Zero;


                // Hours appear only when the whole video is an hour or longer, so the format stays
                // fixed during playback.
                var time = max.TotalHours >= 1 ? timeSpan.ToString(@"hh\:mm\:ss") : timeSpan.ToString(@"mm\:ss");
                // The minus sign is dropped in the last second so the end reads "00:00".
                return timeSpan.TotalSeconds > 1
                    ? $"-{time}"
                    : time;

            }

            return "00:00";
        });
        public static IMultiValueConverter PositionTimeConverter { get; } = new FuncMultiValueConverter<object, string>(inputs =>
        {

            var values = inputs.ToList();
            if (values[0] is TimeSpan && values[1] is TimeSpan)
            {
                var max = (TimeSpan)values[0];
                var cur = (TimeSpan)values[1];


                return max.TotalHours >= 1 ? cur.ToString(@"hh\:mm\:ss") : cur.ToString(@"mm\:ss");

            }

            return "00:00";
        });
        /// <summary>
        /// Position is a percentage of duration: 25 of 4:00 gives "01:00.000".
        /// </summary>
        public static IMultiValueConverter PointsTimeConverter { get; } = new FuncValuesConverter<double, TimeSpan, string>(
            (position, duration) => TimeSpan.FromMilliseconds(position * (duration.TotalMilliseconds / 100)).ToString(@"mm\:ss\.fff"));

        public static IMultiValueConverter And { get; } = new FuncMultiValueConverter<bool, bool>(values => values.All(v => v));
        public static IMultiValueConverter Or { get; } = new FuncMultiValueConverter<bool, bool>(values => values.Any(v => v));

        /// <summary>
        /// An angle's name as the angle drop-down shows it: "HighHome" gives "High home".
        /// </summary>
        public static IValueConverter CameraAngleConverter { get; } = new FuncValueConverter<string, string>(x => Humanizer.StringHumanizeExtensions.Humanize(x ?? string.Empty));
    }
}
