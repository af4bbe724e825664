using Avalonia;
using System.Linq;

namespace Pelberia.Core.HeatMap
{
    /// <summary>
    /// Defines a factory helper to create settings for the framework
    /// </summary>
    public static class HMGridFactory
    {
        /// <summary>
        /// Three heights of three rows each add up to 100 units, which matches the PitchSystem
        /// height: 3 x 10.333, plus 3 x 11.333, plus 3 x 11.667.
        /// </summary>
        private const double _rowh1 = 10.333333333333334;
        private const double _rowh2 = 11.333333333333334;
        private const double _rowh3 = 11.666666666666666;
        private const double _colw1 = 12;
        /// <summary>
        /// Three wide columns, then three narrow ones, then three wide ones: 36 + 27 + 36 = 99
        /// units.
        /// </summary>
        private const double _colw2 = 9;

        private static readonly double[] _defaultRowHeigts = new double[]
        {
            _rowh1,
            _rowh1,
            _rowh1,
            _rowh2,
            _rowh2,
            _rowh2,
            _rowh3,
            _rowh3,
            _rowh3
        };

        private static readonly double[] _defaultColWidths = new double[]
        {
            _colw1,
            _colw1,
            _colw1,
            _colw2,
            _colw2,
            _colw2,
            _colw1,
            _colw1,
            _colw1,
        };

        /// <summary>
        /// Gets the pitch system that defines
        /// </summary>
        public static Rect PitchSystem { get; } = new Rect(-50, -50, 100, 100);
        /// <summary>
        /// The Y origin is -13, so the spray system reaches 87 units on one side of zero and 13 on
        /// the other.
        /// </summary>
        public static Rect SpraySystem { get; } = new Rect(-50, -13, 100, 100);

        /// <summary>
        /// Creates default settings for an HM Grid based on the provided bounds
        /// </summary>
        /// <param name="rect">Rect that describes the bounds for the calculations</param>
        /// <returns>Heatmap settings that apply to the bounds</returns>
        public static HMGridInputSettings CreateDefaultSettings(Rect rect)
        {
            return new HMGridInputSettings(
                cellsPadding: new Thickness(1.0/3.0, 0, 2.0 / 3.0, 0),
                rowHeights: _defaultRowHeigts,
                colWidths: _defaultColWidths,
                boundsInPixels: rect,
                padding: new Thickness(0, 0, 0, 0),
                boundsInUnits: PitchSystem,
                unitsInVisualXY: true);
        }

        public static HMGridInputSettings CreateSprayChartDefaultSettings(Rect rect)
        {
            int count = 25;
            // Each of the 25 rows and columns is 4 units, filling the 100 unit spray system.
            double[] widthHeight = Enumerable.Repeat(SpraySystem.Width / count, count).ToArray();
            return new HMGridInputSettings(
                default(Thickness),
                widthHeight,
                widthHeight,
                rect,
                new Thickness(0, 0, 0, 0),
                SpraySystem, false);
        }

        /// <summary>
        /// Creates some default behavior for an HMGrid
        /// </summary>
        /// <returns>Heatmap settings that conform to the bounds 300x300</returns>
        public static HMGridInputSettings CreateDefaultSettings()
        {
            return CreateDefaultSettings(new Rect(0, 0, 300, 300));
        }
    }

}
