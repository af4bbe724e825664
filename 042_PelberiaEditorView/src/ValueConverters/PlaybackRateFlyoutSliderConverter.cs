using System;
using System.Globalization;
using Pelberia;

namespace Pelberia.Editor.View.ValueConverters
{
    /// <summary>
    /// Piecewise-linear mapping from the playback rate to the vertical flyout slider's
    /// 0..1 position: 0 at -6×, 0.4 at -1×, 0.5 at 1× and 1 at 6×. Below -1× the
    /// reverse rates use 0.4..0. Positions beyond the ends clamp; ConvertBack snaps back
    /// to the discrete 0.25× steps between -6× and 6×, skipping 0 in the direction of
    /// the slider position.
    /// </summary>
    public sealed class PlaybackRateFlyoutSliderConverter : ConverterBase
    {
        /// <summary>
        /// Anchor rates and positions pair up by index and must each stay ascending for Interpolate
        /// to work.
        /// </summary>
        private static readonly double[] AnchorRates = { -6, -1, 1, 6 };
        private static readonly double[] AnchorPositions = { 0, 0.4, 0.5, 1 };
        private const double NeutralRate = 1;
        private const double NegativeRatesEndPosition = 0.4;
        private const double NeutralPosition = 0.5;

        /// <summary>The slider position of rate 1× (normal speed).</summary>
        public static double NeutralSliderPosition => NeutralPosition;

        /// <summary>The slider position (0..1) of the given playback rate.</summary>
        public static double PositionOf(double rate) => Interpolate(rate, AnchorRates, AnchorPositions);

        /// <summary>The rate at the given slider position (0..1).</summary>
        public static double RateAt(double position) => Interpolate(position, AnchorPositions, AnchorRates);

        /// <summary>
        /// Snaps a rate to the nearest 0.25× step between -6× and 6×; a rate that snaps
        /// to 0 goes to -0.25× when it is below the reference rate, to 0.25× otherwise.
        /// </summary>
        public static double SnapToStep(double rate, double referenceRate)
        {
            const double step = 0.25;
            const double minRate = -6;
            const double maxRate = 6;
            // Example: rate 1.1 gives (7.1 / 0.25) rounded, which is 28 steps, then -6 + 7 = 1.0.
            var stepsFromMin = Math.Round((rate - minRate) / step);
            var snapped = minRate + stepsFromMin * step;
            snapped = Math.Clamp(snapped, minRate, maxRate);

            if (!snapped.NearEquals(0.0))
            {
                return snapped;
            }
            // Zero is never returned. It is replaced by the nearest nonzero step in the direction
            // the rate lies from the reference.
            return rate < referenceRate ? -step : step;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            PositionOf(System.Convert.ToDouble(value, culture));

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var position = System.Convert.ToDouble(value, culture);
            var rate = RateAt(position);
            // PositionOf(0) is 0.45, halfway between the -1× and 1× anchors. The reference is set
            // one unit to the side of the rate, so a zero snap picks the sign from the slider
            // half.
            var direction = position < PositionOf(0) ? -1.0 : 1.0;
            return SnapToStep(rate, rate - direction);
        }

        /// <summary>
        /// Linear interpolation between the anchor pairs, clamped to the first and last outputs
        /// outside the range.
        /// </summary>
        private static double Interpolate(double x, double[] fromValues, double[] toValues)
        {
            if (x <= fromValues[0])
            {
                return toValues[0];
            }

            for (var i = 1; i < fromValues.Length; i++)
            {
                if (x <= fromValues[i])
                {
                    // Example: x = 3 lies between 1 and 6, giving t = 0.4 and a position of 0.5 +
                    // 0.4 * 0.5 = 0.7.
                    var t = (x - fromValues[i - 1]) / (fromValues[i] - fromValues[i - 1]);
                    return toValues[i - 1] + t * (toValues[i] - toValues[i - 1]);
                }
            }

            return toValues[toValues.Length - 1];
        }
    }
}
