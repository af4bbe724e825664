/*
 * Loads the control's XAML layout on construction and exposes two shared converters that turn
 * ball-tracking values into display text using invariant culture, with missing or zero values
 * shown as "-".
 */
using System;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Markup.Xaml;
using Pelberia.Baseball.Resources.Core;

namespace Pelberia.Baseball.App
{
    public partial class BallTrackingInfo : UserControl
    {
        private void InitializeComponent() => AvaloniaXamlLoader.Load(this);

        public BallTrackingInfo()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Null, 0.0 and a zero TimeSpan all become "-". A double keeps at most two decimals, so
        /// 3.14159 gives "3.14". Any other type falls back to ToString.
        /// </summary>
        public static IValueConverter DefaultBallTrackingDataConverter { get; } = new FuncValueConverter<object, string>(value =>
        {
            if (value == null)
            {
                return "-";
            }
            
            double dblValue;
            if (value is double)
            {
                dblValue = (double)value;
                return dblValue == 0 ? "-" : String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.##}", dblValue);
            }
            else if (value is TimeSpan)
            {
                var timeValue = (TimeSpan)value;
                // For example, 1h 2m 3s gives "01:02:03". Whole days are not shown.
                return timeValue == default(TimeSpan) ? "-" : String.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:hh\\:mm\\:ss}", timeValue);
            }
            return value?.ToString();
        });

        public static IValueConverter ShortTimeSpanBallTrackingDataConverter { get; } = new FuncValueConverter<TimeSpan, string>(ts =>
            {
                if (ts != default(TimeSpan))
                {
                    // Only seconds and milliseconds are shown, so 2.5 s gives "2.500" and 65 s
                    // gives "5.000".
                    return String.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0:s\.fff}", ts);
                }
                return "-";
            });
    }
}
