/*
 * Converts a HeatMapShot, or a bool, into what a shot's cell and tooltip need, choosing the output
 * by a string converter parameter. Shot-based cases build a green or red brush from whether the
 * shot was made, or a "2pt"/"3pt" label. Tooltip cases read the render transform through a getter
 * supplied by Initialize, which must run before those cases are converted. With no parameter, only
 * Brush or IBrush targets get a result.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Controls.HeatMap.Converters
{
    public class HeatMapShotConverter : IValueConverter
    {
        private Func<Transform> _renderTransformGetter;

        public void Initialize(Func<Transform> renderTransformGetter)
        {
            _renderTransformGetter = renderTransformGetter;
        }

        /// <summary>
        /// The getter runs on every read, so each conversion sees the transform as it is at that
        /// moment.
        /// </summary>
        public Transform RenderTransform => _renderTransformGetter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            HeatMapShot shot = value as HeatMapShot;

            if (parameter != null)
            {
                switch (parameter as string)
                {
                    case "background":
                        if (shot == null)
                        {
                            return null;
                        }
                        return ToBackground(shot);

                    case "tooltiprendertransform":
                        return this.RenderTransform;

                    case "tooltipwidth":
                        // The point (500, 0) goes through the full transform matrix, so a plain
                        // ScaleTransform with ScaleX 0.5 gives a width of 250.
                        Avalonia.Point point = (new Avalonia.Point(500, 0)).Transform(RenderTransform.Value);
                        return point.X;

                    case "tooltipmargin":
                        {
                            double scale = 1.0;

                            // Only a ScaleTransform changes the scale; any other transform keeps
                            // 1.0. With ScaleY 0.5 the top margin is -470 × 0.5 = -235.
                            if (RenderTransform is ScaleTransform)
                            {
                                scale = ((ScaleTransform)RenderTransform).ScaleY;
                            }

                            return new Avalonia.Thickness(0.0, -470 * scale, 0.0, 0.0);
                        }
                    case "celltype":
                        if (shot == null)
                        {
                            return null;
                        }
                        return ToCellType(shot);

                    case "boolvisibility":
                        // The raw value is passed, not the shot, so the bound value must be null
                        // or a bool; null counts as false.
                        return ToVisibilityEx(value, false);
                }
            }
            else
            {
                // With no parameter, a brush is produced only when the target type is exactly
                // Brush or IBrush.
                if (targetType == typeof(Brush) || targetType == typeof(IBrush))
                {
                    if (shot == null)
                    {
                        return null;
                    }

                    return ToBackground(shot);
                }
            }

            // Unknown parameter strings and non-string parameters also end here with null.
            return null;
        }

        private static bool ToVisibilityEx(object value, bool invert)
        {
            if (value == null)
            {
                return ToVisibility(invert ? true : false);
            }

            bool boolvalue = (bool)value;
            return ToVisibility(invert ? !boolvalue : boolvalue);
        }

        private static bool ToVisibility(bool value)
        {
            return value;
        }

        private static object ToCellType(HeatMapShot shot)
        {
            // Only attempt values 2 and 3 give a label, so 3 becomes "3pt".
            if (shot.iFGAttempt == 2 || shot.iFGAttempt == 3)
            {
                return shot.iFGAttempt + "pt";
            }
            else
            {
                return null;
            }
        }

        private static object ToBackground(HeatMapShot shot)
        {
            return new Avalonia.Media.SolidColorBrush(shot.bShotMade ? Avalonia.Media.Colors.Green : Avalonia.Media.Colors.Red, 1.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
